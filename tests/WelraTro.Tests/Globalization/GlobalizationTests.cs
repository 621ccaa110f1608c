/*
 * Checks resource lookup with culture fallback, and how user-friendly exceptions map to localized
 * text. An in-memory Assembly subclass serves XML resource files by manifest name, an
 * EmbeddedResourceProvider reads them, and the resource services come from an Autofac container
 * built with GlobalizationModule. The provider is imported under its part name before the service
 * is asked for anything.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Autofac;
using WelraTro.Globalization;
using WelraTro.Globalization.Autofac;
using Xunit;

namespace WelraTro.Tests.Globalization
{
    public class GlobalizationTests
    {
        /// <summary>
        /// Fake assembly named Part whose manifest resources are the given name-to-XML map; asking
        /// for an unknown name yields a null stream.
        /// </summary>
        private class ResourceAssembly : Assembly
        {
            private readonly Dictionary<string, string> _files;

            public ResourceAssembly(Dictionary<string, string> files)
            {
                _files = files;
            }

            public override AssemblyName GetName() => new AssemblyName("Part");
            public override AssemblyName GetName(bool copiedName) => GetName();
            public override string[] GetManifestResourceNames() => _files.Keys.ToArray();
            public override Stream GetManifestResourceStream(string name) => _files.TryGetValue(name, out var xml) ? new MemoryStream(Encoding.UTF8.GetBytes(xml)) : null;
        }

        /// <summary>
        /// Each argument is key=value split on '=', and text after a second '=' is dropped. For
        /// example, "Bye=Bye" becomes one Resource with Key Bye, Type System.String and the text
        /// Bye.
        /// </summary>
        private static string Xml(params string[] resources) => "<Resources>" + string.Concat(resources.Select(r => "<Resource Key=\"" + r.Split('=')[0] + "\" Type=\"System.String\">" + r.Split('=')[1] + "</Resource>")) + "</Resources>";

        /// <summary>
        /// Its resource key Part.NotFound matches an entry in the neutral file, and its Name
        /// property fills the {Name} placeholder.
        /// </summary>
        public class NotFoundException : UserFriendlyException
        {
            public NotFoundException(string name) : base("Part.NotFound", "No item {Name}.")
            {
                Name = name;
            }

            public string Name { get; }
        }

        [Fact]
        public void ResourceServiceFallsBackToParentCultures()
        {
            // The neutral file has three keys and the de file overrides only Hello, so de-DE falls
            // back through de to the neutral file for Bye and Part.NotFound.
            var part = new EmbeddedResourceProvider(new ResourceAssembly(new Dictionary<string, string>
            {
                ["Part.Resources.Resources.xml"] = Xml("Hello=Hello {Name}", "Bye=Bye", "Part.NotFound=Missing {Name}"),
                ["Part.Resources.Resources_de.xml"] = Xml("Hello=Hallo {Name}")
            }));
            var builder = new ContainerBuilder();
            builder.RegisterModule<GlobalizationModule>();

            using (var container = builder.Build())
            {
                container.Resolve<IResourceProvider>().Import("Part", part);
                var service = container.Resolve<IResourceService>();
                var german = CultureInfo.GetCultureInfo("de-DE");

                Assert.Equal("Hallo Ann", service.GetResourceString("Hello", german, new Dictionary<string, object> { ["Name"] = "Ann" }));
                Assert.Equal("Bye", service.GetResource("Bye", german).Value);
                // An unknown key gives null, whether or not placeholder values are passed.
                Assert.Null(service.GetResource("None", german));
                Assert.Null(service.GetResourceString("None", german, new Dictionary<string, object> { ["Name"] = "Ann" }));
                // GetResources merges both levels: Hello comes from de and the other two from the
                // neutral file. The part is queried as "part" even though it was imported as
                // "Part".
                Assert.Equal(new[] { "Bye", "Hallo {Name}", "Missing {Name}" }, service.GetResources("part", german).Select(r => r.Value).OrderBy(v => v));
                // The message is the resource text with Name filled in, not the exception's
                // technical text.
                Assert.Equal("Missing Ann", service.GetExceptionMessage(new NotFoundException("Ann")));
            }
        }

        [Fact]
        public void UserFriendlyExceptionFallsBackToTechnicalText()
        {
            var inner = new NotFoundException("X");
            // The exception sits inside an InvalidOperationException that is itself wrapped in an
            // AggregateException, and the search reaches it through both wrappers.
            var found = new AggregateException(new InvalidOperationException("outer", inner)).FindUserFriendlyException();

            Assert.Same(inner, found);
            Assert.Equal("Part.NotFound", inner.ResourceString);
            // Without any resource service, the technical text already has {Name} filled from the
            // property.
            Assert.Equal("No item X.", inner.TechnicalText);
        }
    }
}
