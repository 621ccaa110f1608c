/*
 * Adapts an Action<ContainerBuilder> into an Autofac Module so that a ConfigurableModule's Load
 * can be passed to RegisterModule.
 */
using System;
using Autofac;
using Autofac.Builder;

namespace WelraTro.Autofac
{
	internal class DelegateModule : Module
	{
		private readonly Action<ContainerBuilder> _loadCallback;

		public DelegateModule(Action<ContainerBuilder> loadCallback)
		{
			_loadCallback = loadCallback;
		}

		protected override void Load(ContainerBuilder builder)
		{
			base.Load(builder);

			_loadCallback(builder);
		}
	}
}
