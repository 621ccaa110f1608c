/*
 * Registers no components, and once the container is configured imports this assembly's embedded
 * "Resources" into the resolved resource provider under the assembly's name.
 */
using System.Reflection;
using Autofac;
using WelraTro.Autofac;
using WelraTro.Globalization;

namespace WelraTro.CALSARIX.MetaProcessing
{
	public sealed class MetaProcessingModule : ConfigurableModule
	{
		public override void Load(global::Autofac.ContainerBuilder builder)
		{
		}

		public override void Configure(global::Autofac.IContainer container)
		{
			base.Configure(container);
			InstallResources(container);
		}

		private void InstallResources(global::Autofac.IContainer container)
		{
			Assembly assembly = GetType().Assembly;
			container.Resolve<IResourceProvider>().Import(assembly.GetName().Name, new EmbeddedResourceProvider(assembly, "Resources", "Resources"));
		}
	}
}
