/*
 * Base Collection<T> for the query-model collections, adding AddRange; the protected constructor
 * allows only derived collections.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WelraTro.Toolkit.Data
{
    public abstract class SQLOMCollection<T> : Collection<T>
    {
        public void AddRange(IEnumerable<T> coll)
        {
            // A null source adds nothing and does not throw.
            if (coll == null) return;
            foreach (T obj in coll)
                Add(obj);
        }

        protected SQLOMCollection()
        { }
    }
}
