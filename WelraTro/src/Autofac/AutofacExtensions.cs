/*
 * Registers ConfigurableModule instances with an Autofac ContainerBuilder by wrapping their Load
 * method in a DelegateModule. It also adds a parameter lookup that falls back to a default value.
 */
using Autofac;
using Autofac.Core.Registration;

namespace WelraTro.Autofac
{
	public static class AutofacExtensions
	{
		public static IModuleRegistrar RegisterConfigurableModule(this ContainerBuilder builder, ConfigurableModule module)
		{
			var delegateModule = new DelegateModule(module.Load);
			return builder.RegisterModule(delegateModule);
		}

		public static IModuleRegistrar RegisterConfigurableModule<TModule>(this ContainerBuilder builder)
			where TModule : ConfigurableModule, new()
		{
			var module = new TModule();
			return builder.RegisterConfigurableModule(module);
		}
		public static T Named<T>(this System.Collections.Generic.IEnumerable<global::Autofac.Core.Parameter> parameters, string name, T defaultValue)
		{
			// Any exception thrown by the Autofac lookup, for example when no parameter has that
			// name, gives defaultValue instead.
			try
			{
				return global::Autofac.ParameterExtensions.Named<T>(parameters, name);
			}
			catch
			{
				return defaultValue;
			}
		}
	}
}
