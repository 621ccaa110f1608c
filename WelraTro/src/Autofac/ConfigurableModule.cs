/*
 * Base for modules that register components in Load and then take part in three phases that run
 * after the container is built. Every constructed instance joins a static set. Each static Invoke
 * method walks that set once and calls Configure, Start or AfterStart on each member.
 */
using System.Collections.Generic;
using Autofac;
using Autofac.Core;

namespace WelraTro.Autofac
{
	public abstract class ConfigurableModule
	{
		/// <summary>
		/// Static and never cleared, so every instance ever constructed stays in the set. HashSet
		/// iteration order is not guaranteed to follow construction order.
		/// </summary>
		private static readonly HashSet<ConfigurableModule> _registeredModules = new HashSet<ConfigurableModule>();
		public abstract void Load(ContainerBuilder builder);

		public virtual void Configure(IContainer container)
		{
		}
		public virtual void Start(IContainer container)
		{
		}
		public virtual void AfterStart(IContainer container)
		{
		}


		public static void InvokeConfigure(IContainer container)
		{
			foreach (var m in _registeredModules)
			{
				m.Configure(container);
			}
		}

		public static void InvokeStart(IContainer container)
		{
			foreach (var m in _registeredModules)
			{
				m.Start(container);
			}
		}
		public static void InvokeAfterStart(IContainer container)
		{
			foreach (var m in _registeredModules)
			{
				m.AfterStart(container);
			}
		}

		protected ConfigurableModule()
		{
			_registeredModules.Add(this);
		}
	}
}
