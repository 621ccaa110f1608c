// Lookup source for the lookup dialogs: calls the invoker and keeps its answers per cache key and context.
using System.Collections.Generic;

namespace WelraTro.Controls.Report
{
    /// <summary>
    /// LookupControl calls GetLookup with its context and asks for the cache only when its caller
    /// requests it.
    /// </summary>
    public interface ILookupDataManager
    {
        object GetLookup(object context);
        object GetLookup(object context, bool useCache);
        string CacheKey { get; set; }
    }

    public class LookupDataManager : ILookupDataManager
    {
        /// <summary>
        /// Holds answers for string contexts only, keyed by CacheKey and context.
        /// </summary>
        private readonly Dictionary<string, object> m_cache = new Dictionary<string, object>();

        public LookupDataManager()
        {
        }

        public LookupDataManager(GetLookup invoker)
        {
            Invoker = invoker;
        }

        public GetLookup Invoker { get; set; }

        public string CacheKey { get; set; }

        public object GetLookup(object context)
        {
            // The one-argument form never reads the cache but still stores the fresh answer.
            return GetLookup(context, false);
        }

        public object GetLookup(object context, bool useCache)
        {
            // For CacheKey "Sales" and context "Region" the key is "Sales|Region". A null CacheKey
            // counts as empty text.
            string key = CacheKey + "|" + (context as string);
            object value;
            // Only string contexts can be served from the cache; any other context always calls
            // the invoker.
            if (useCache && context is string && m_cache.TryGetValue(key, out value))
            {
                return value;
            }
            // With no invoker the answer is null, and for a string context that null is cached as
            // well.
            value = Invoker == null ? null : Invoker(context);
            if (context is string)
            {
                // Overwrites any earlier entry, so an uncached call also refreshes what later
                // cached calls return.
                m_cache[key] = value;
            }
            return value;
        }
    }
}
