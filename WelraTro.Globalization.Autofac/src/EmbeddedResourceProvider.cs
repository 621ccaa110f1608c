/*
 * Serves resources from XML files embedded in an assembly, one file per culture, named from the
 * assembly name, a relative path and a prefix. The first request for a culture reads its manifest
 * stream, deserializes it through XmlResources and XmlResource, and stores a dictionary keyed by
 * resource key and culture name in a static cache that later requests reuse. GetResource looks in
 * that dictionary and, when allowed to fall back, tries the configured missing-resource callback
 * and then the parent culture.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace WelraTro.Globalization
{
    public class EmbeddedResourceProvider : IResourceProvider
    {
        private readonly Assembly _assembly;
        private readonly string _resourceRelativePath;
        private readonly string _resourceNamePrefix;
        /// <summary>
        /// Static, so all instances share it, with keys that include the assembly name; each
        /// constructor call assigns a new empty dictionary to it.
        /// </summary>
        private static ConcurrentDictionary<string, IDictionary<string, Resource>> _cache;

        public EmbeddedResourceProvider(Assembly assembly, string resourceRelativePath = "Resources", string resourceNamePrefix = "Resources")
        {
            _assembly = assembly;
            _resourceRelativePath = resourceRelativePath;
            _resourceNamePrefix = resourceNamePrefix;
            _cache = new ConcurrentDictionary<string, IDictionary<string, Resource>>();
        }

        private Stream LoadResourceFile(CultureInfo cultureInfo)
        {
            var resourceName = GetResourceName(cultureInfo);
            return _assembly.GetManifestResourceStream(resourceName);
        }

        private string GetResourceName(CultureInfo cultureInfo)
        {
            // Example: assembly App with default path and prefix gives
            // App.Resources.Resources_de-DE.xml for de-DE and App.Resources.Resources.xml for the
            // invariant culture, whose name is empty.
            var culture = cultureInfo.ToString();
            var resourceFile = string.IsNullOrWhiteSpace(culture) ? "" : "_" + culture;
            return _assembly.GetName().Name + "." + _resourceRelativePath + "." + _resourceNamePrefix + resourceFile + ".xml";
        }

        private IEnumerable<CultureInfo> LoadExistingCultures()
        {
            var resourcesPrefix = _assembly.GetName().Name + "." + _resourceRelativePath + "." + _resourceNamePrefix;

            // Strips the prefix, .xml and the leading underscore from each matching name, so
            // App.Resources.Resources_de-DE.xml becomes de-DE and the unsuffixed file becomes the
            // empty name of the invariant culture. The last Select is deferred, so an unknown
            // culture name throws CultureNotFoundException only when the result is enumerated.
            var cultures =
                _assembly.GetManifestResourceNames()
                    .Where(i => i.StartsWith(resourcesPrefix))
                    .ToArray()
                    .Select(
                        i =>
                            i.Replace(resourcesPrefix, "")
                                .Replace(".xml", "")
                                .TrimStart(new char[] { '_' }))
                    .ToArray()
                    .Select(CultureInfo.GetCultureInfo);

            return cultures;
        }

        public IEnumerable<CultureInfo> GetAllCultures()
        {
            return LoadExistingCultures();
        }

        public IEnumerable<Resource> GetResources(string partName, CultureInfo culture)
        {
            // The part name is ignored; the whole culture file is returned.
            return GetResources(culture);
        }

        public IEnumerable<Resource> GetResources(CultureInfo culture)
        {
            return GetData(culture).Values;
        }

        public Resource GetResource(string key, CultureInfo culture, bool fallbackOnMissingResource = true)
        {
            var cultureText = culture.ToString();
            // Matches the dictionary keys built in LoadDocument, for example Title_de-DE.
            var cachekey = key + "_" + cultureText;

            var resources = GetData(culture);

            if (resources.ContainsKey(cachekey))
            {
                return resources[cachekey];
            }
            if (!fallbackOnMissingResource)
            {
                return null;
            }
            // The callback is tried before the parent culture, so a non-null result from it wins
            // over a parent value.
            if (GlobalizationConfiguration.MissingResourceCallback != null)
            {
                var res = GlobalizationConfiguration.MissingResourceCallback(key, culture);
                if (res != null)
                {
                    return res;
                }
            }
            // The invariant culture is its own parent, so this check ends the recursion; de-DE
            // walks to de and then to the invariant culture.
            if (culture.Equals(CultureInfo.InvariantCulture) || culture.Parent == null)
            {
                return null;
            }

            return GetResource(key, culture.Parent, fallbackOnMissingResource);
        }

        /// <summary>
        /// Root element Resources holds repeated Resource elements, each with Key and Type
        /// attributes and the value as its text.
        /// </summary>
        [XmlRoot("Resources")]
        public class XmlResources
        {
            [XmlElement("Resource")]
            public List<XmlResource> Resources { set; get; }

            public XmlResources()
            {
                Resources = new List<XmlResource>();
            }
        }

        [Serializable]
        [System.Diagnostics.DebuggerDisplay("{Key,nq} = {Value}")]
        public class XmlResource
        {
            [XmlAttribute]
            public string Key { set; get; }

            [XmlAttribute("Type")]
            public string ResourceType { set; get; }

            [XmlText]
            public string Value { set; get; }
        }

        /// <summary>
        /// Virtual so a subclass can supply data differently. A missing file yields an empty
        /// dictionary that is not cached, so the manifest is asked again on the next call, while a
        /// found file is cached. If two threads load one culture at once, TryAdd keeps the first
        /// dictionary and the other thread returns its own copy.
        /// </summary>
        protected virtual IDictionary<string, Resource> GetData(CultureInfo culture)
        {
            string cachekey = GetCacheKey(culture);
            if (_cache.TryGetValue(cachekey, out IDictionary<string, Resource> resources))
            {
                return resources;
            }

            using (var reader = LoadResourceFile(culture))
            {
                if (reader == null)
                {
                    resources = new Dictionary<string, Resource>();
                }
                else
                {
                    resources = LoadDocument(reader, culture);
                    AddToCache(culture, resources);
                }
            }

            return resources;
        }

        private string GetCacheKey(CultureInfo cultureInfo)
        {
            return "EmbeddedResourceProvider:" + GetResourceName(cultureInfo);
        }

        private IDictionary<string, Resource> LoadDocument(Stream fs, CultureInfo culture)
        {
            IDictionary<string, Resource> resources;
            if (fs == Stream.Null)
            {
                resources = new Dictionary<string, Resource>();
            }
            else
            {
                var serializer = new XmlSerializer(typeof(XmlResources));
                var items = (XmlResources)serializer.Deserialize(fs);
                fs.Close();

                // Each key gets the culture name appended; a key repeated within one file makes
                // ToDictionary throw ArgumentException.
                resources = items.Resources.Select(i => new Resource { Key = i.Key, Value = i.Value, ResourceType = i.ResourceType, Culture = culture }).ToDictionary(i => i.Key + "_" + i.Culture?.ToString(), i => i);
            }

            return resources;
        }

        private void AddToCache(CultureInfo culture, IDictionary<string, Resource> resources)
        {
            string cachekey = GetCacheKey(culture);
            _cache.TryAdd(cachekey, resources);
        }

        public void Import(string resourcePartName, IResourceProvider fromResourceService)
        {
            throw new NotSupportedException("Importing into an embedded resource provider is not supported.");
        }
    }
}
