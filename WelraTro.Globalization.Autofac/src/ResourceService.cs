/*
 * Builds culture-aware results on top of one IResourceProvider by walking the parent-culture
 * chain. Bulk lookups recurse up to the invariant culture and lay each child culture's resources
 * over its parent's, keyed by resource key. Single lookups ask the provider for the requested
 * culture first and then for each parent, and only GetResource ends at the missing-resource
 * callback.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace WelraTro.Globalization
{
    public class ResourceService : IResourceService
    {
        /// <summary>
        /// Initial capacity of the invariant-culture dictionary that the overlay starts from.
        /// </summary>
        private const int ExpectedResourceCount = 5000;

        private readonly IResourceProvider _resourceProvider;

        public ResourceService(IResourceProvider resourceProvider)
        {
            _resourceProvider = resourceProvider;
        }

        public IEnumerable<Resource> GetResources(string partName, CultureInfo culture)
        {
            // Recursion ends at the invariant culture, then each child overwrites its parent's
            // entries. Example: invariant A and B, de B, de-DE C gives A from invariant, B from de
            // and C from de-DE.
            var dictionary = Equals(culture, CultureInfo.InvariantCulture)
                ? new Dictionary<string, Resource>(ExpectedResourceCount)
                : GetResources(partName, culture.Parent).ToDictionary(x => x.Key, x => x);

            foreach (var res in _resourceProvider.GetResources(partName, culture))
            {
                dictionary[res.Key] = res;
            }

            return dictionary.Values;
        }

        public IReadOnlyCollection<Resource> GetResources(CultureInfo culture)
        {
            var dictionary = Equals(culture, CultureInfo.InvariantCulture)
                ? new Dictionary<string, Resource>(ExpectedResourceCount)
                : GetResources(culture.Parent).ToDictionary(x => x.Key, x => x);

            foreach (var res in _resourceProvider.GetResources(culture))
            {
                dictionary[res.Key] = res;
            }

            return dictionary.Values;
        }

        public Resource GetResource(string key, CultureInfo culture, bool fallbackOnMissingResource = true)
        {
            var res = _resourceProvider.GetResource(key, culture, fallbackOnMissingResource);
            if (res != null)
            {
                return res;
            }
            if (!fallbackOnMissingResource)
            {
                return null;
            }

            // The invariant culture is its own parent, so the walk stops here and returns the
            // callback result, which may be null.
            if (culture.Equals(CultureInfo.InvariantCulture))
            {
                return GlobalizationConfiguration.MissingResourceCallback?.Invoke(key, culture);
            }

            return GetResource(key, culture.Parent, true);
        }

        public bool ResourceExists(string key, CultureInfo culture, bool fallbackOnMissingResource = true)
        {
            if (_resourceProvider.GetResource(key, culture, fallbackOnMissingResource) != null)
            {
                return true;
            }

            if (!fallbackOnMissingResource)
            {
                return false;
            }

            // Unlike GetResource, no callback is consulted; a key still missing at the invariant
            // culture means false.
            if (culture.Equals(CultureInfo.InvariantCulture))
            {
                return false;
            }

            return ResourceExists(key, culture.Parent, true);
        }
    }
}
