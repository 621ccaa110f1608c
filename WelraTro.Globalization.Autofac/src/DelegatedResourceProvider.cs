/*
 * Routes resource lookups to providers registered under part names. Import maps every key of each
 * culture in a source provider to a lowercased part name, then stores that provider under the
 * name. GetResource resolves a key and an exact culture to a part, and the part to its provider,
 * while bulk queries fan out over all registered providers. Two dictionaries, each guarded by its
 * own lock, plus one lock per culture map, hold the state; a provider answers only after Import
 * has run for it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace WelraTro.Globalization
{
    public class DelegatedResourceProvider : IResourceProvider, IDisposable
    {
        /// <summary>
        /// Lowercased part name to provider; lowercasing here, in Import and in GetResources makes
        /// part names case-insensitive.
        /// </summary>
        private readonly Dictionary<string, IResourceProvider> _resourceParts = new Dictionary<string, IResourceProvider>();
        /// <summary>
        /// Per culture, resource key to the part name that last imported it; lookups use the exact
        /// culture, so a key imported only for de is not found for de-DE.
        /// </summary>
        private readonly Dictionary<CultureInfo, Dictionary<string, string>> _resourceKeyLookup = new Dictionary<CultureInfo, Dictionary<string, string>>();

        private IResourceProvider GetResourceProvider(string partName)
        {
            partName = partName.ToLowerInvariant();
            IResourceProvider resourceProvider;
            lock (_resourceParts)
            {
                // Unknown part names throw instead of returning null, so GetResources with an
                // unregistered part fails here.
                if (!_resourceParts.TryGetValue(partName, out resourceProvider))
                {
                    throw new NotImplementedException("Resource part name '" + partName + "' not implemented.");
                }
            }

            return resourceProvider;
        }

        /// <summary>
        /// Returns null for a null key, an unknown culture or an unmapped key; no parent-culture
        /// fallback happens at this level.
        /// </summary>
        private IResourceProvider GetResourceProvider(string key, CultureInfo culture)
        {
            if (key == null)
            {
                return null;
            }

            bool found;
            Dictionary<string, string> resourceForCulture;
            lock (_resourceKeyLookup)
            {
                found = _resourceKeyLookup.TryGetValue(culture, out resourceForCulture);
            }

            if (found)
            {
                string provider;

                lock (resourceForCulture)
                {
                    found = resourceForCulture.TryGetValue(key, out provider);
                }

                if (found)
                {
                    return GetResourceProvider(provider);
                }
            }

            return null;
        }

        private IEnumerable<IResourceProvider> GetAllResourceProviders()
        {
            string[] resourcePartsArray;
            lock (_resourceParts)
            {
                // Keys are copied under the lock; providers are looked up per key only as the
                // deferred Select is enumerated, outside that lock.
                resourcePartsArray = _resourceParts.Keys.ToArray();
            }

            return resourcePartsArray.Select(GetResourceProvider);
        }

        public IEnumerable<CultureInfo> GetAllCultures()
        {
            return GetAllResourceProviders().SelectMany(rs => rs.GetAllCultures()).Distinct();
        }

        public IEnumerable<Resource> GetResources(string partName, CultureInfo culture)
        {
            partName = partName.ToLowerInvariant();
            return GetResourceProvider(partName).GetResources(partName, culture);
        }

        public IEnumerable<Resource> GetResources(CultureInfo culture)
        {
            // Null entries returned by a provider are dropped.
            return GetAllResourceProviders().SelectMany(rs => rs.GetResources(culture)).Where(r => r != null);
        }

        public Resource GetResource(string key, CultureInfo culture, bool fallbackOnMissingResource = true)
        {
            var resourceProvider = GetResourceProvider(key, culture);
            // Null when no part owns the key for this exact culture; otherwise the owning provider
            // applies its own fallback.
            return resourceProvider?.GetResource(key, culture, fallbackOnMissingResource);
        }

        public void Import(string resourcePartName, IResourceProvider fromResourceProvider)
        {
            resourcePartName = resourcePartName.ToLowerInvariant();

            // The key map lock is held across the whole import, with each culture map locked
            // inside it, while readers take these locks one at a time.
            lock (_resourceKeyLookup)
            {
                foreach (var culture in fromResourceProvider.GetAllCultures())
                {
                    Dictionary<string, string> resourceForCulture;
                    if (!_resourceKeyLookup.TryGetValue(culture, out resourceForCulture))
                    {
                        resourceForCulture = new Dictionary<string, string>();
                        _resourceKeyLookup.Add(culture, resourceForCulture);
                    }

                    lock (resourceForCulture)
                    {
                        foreach (var resourceKey in fromResourceProvider.GetResources(culture))
                        {
                            // A key already mapped by an earlier import is reassigned, so the last
                            // imported part wins.
                            resourceForCulture[resourceKey.Key] = resourcePartName;
                        }
                    }
                }
            }

            // The provider is registered only after all its keys are mapped.
            lock (_resourceParts)
            {
                _resourceParts[resourcePartName] = fromResourceProvider;
            }
        }

        public void Dispose()
        {
            // Only providers that implement IDisposable are disposed.
            foreach (var resourceProvider in _resourceParts.Values.OfType<IDisposable>())
            {
                resourceProvider.Dispose();
            }
        }
    }
}
