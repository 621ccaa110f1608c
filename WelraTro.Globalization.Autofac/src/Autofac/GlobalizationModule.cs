/*
 * Registers one shared DelegatedResourceProvider as the resource provider and one shared
 * ResourceService, which Autofac builds on top of it.
 */
using Autofac;

namespace WelraTro.Globalization.Autofac
{
    public sealed class GlobalizationModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<DelegatedResourceProvider>().As<IResourceProvider>().SingleInstance();
            builder.RegisterType<ResourceService>().As<IResourceService>().SingleInstance();
        }
    }
}
