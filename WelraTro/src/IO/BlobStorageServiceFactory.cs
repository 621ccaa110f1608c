/*
 * Hands out one blob storage service per container name, building it through the injected delegate
 * on the first request and returning the cached instance after that; when first calls run
 * concurrently, ConcurrentDictionary.GetOrAdd may run the delegate more than once but stores a
 * single result.
 */
using System;
using System.Collections.Concurrent;

namespace WelraTro.IO
{
    public class BlobStorageServiceFactory: IBlobStorageServiceFactory
    {
        private readonly Func<string, IBlobStorageService> _factory;

        public BlobStorageServiceFactory(Func<string, IBlobStorageService> factory)
        {
            _factory = factory;
        }

        private readonly ConcurrentDictionary<string,IBlobStorageService> _cache
            = new ConcurrentDictionary<string, IBlobStorageService>();
        
        public IBlobStorageService Create(string containerName)
        {
            return _cache.GetOrAdd(containerName, x => _factory(x));
        }
    }
}
