/*
 * Builds an Autofac container holding only a DelegatedResourceProvider, runs
 * MetaProcessingModule.Configure on it, and checks that the RQL syntax error text can then be read
 * from that provider for the invariant culture.
 */
using System.Globalization;
using Autofac;
using WelraTro.CALSARIX.MetaProcessing;
using WelraTro.Globalization;
using Xunit;

namespace WelraTro.Tests.MetaProcessing
{
    public class MetaProcessingModuleTests
    {
        [Fact]
        public void Configure_ImportsEmbeddedMessageTexts()
        {
            var provider = new DelegatedResourceProvider();
            var builder = new ContainerBuilder();
            builder.RegisterInstance(provider).As<IResourceProvider>();

            new MetaProcessingModule().Configure(builder.Build());

            Assert.StartsWith("Syntax error in RQL", provider.GetResource("WelraTro.Calsarix.Errors.RqlSyntaxError", CultureInfo.InvariantCulture).Value);
        }
    }
}
