/*
 * Gives lists of meta objects name-based helpers on top of List: lookup by name, sorted name
 * listings, extension checks and an add that skips objects already present. Nothing indexes the
 * names, so every name lookup scans the whole list, and nothing stops two entries sharing a name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WelraTro.Framework.Meta
{
    /// <summary> A collection of special meta objects, like dimensions, dimensionattributes, links. </summary>
    public abstract class MetaList<T> : List<T> where T : MetaBase, new()
    {
        public bool ContainsName(string name)
        {
            // Find returns null when nothing matches because T is a reference type, so null here
            // means the name is absent.
            return Find(t => t.Name == name) != null;
        }

        public bool ContainsExtension(string extensionTag)
        {
            return this.Any(a => a.ContainsExtension(extensionTag));
        }

        public string[] GetNames(bool sort = true)
        {
            var list = this.Select(t => t.Name);
            if (sort)
            {
                // OrderBy uses the default string comparer, so the order follows the current
                // culture, not ordinal order.
                list = list.OrderBy(n => n);
            }
            return list.ToArray();
        }

        public string GetNameList(bool sort = true)
        {
            switch (Count)
            {
                case 0:
                    return string.Empty;
                // A single item skips GetNames and sorting. For example, items named "b" and "a"
                // with sort true give "a,b".
                case 1:
                    return this[0].Name;
                default:
                    return string.Join(",",  GetNames(sort));
            }
        }

        public void RemoveLast()
        {
            int n = Count - 1;
            if (n >= 0)
            {
                RemoveAt(n);
            }
        }

        public void TryToAdd(T t)
        {
            // Contains compares the objects themselves rather than their Name, so this does not
            // check ContainsName.
            if (!Contains(t))
            {
                Add(t);
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (T t in this)
            {
                if (sb.Length > 0)
                {
                    // The separator goes only between items, so the result has no trailing line
                    // break.
                    sb.Append("\r\n");
                }
                sb.Append(t);
            }
            return sb.ToString();
        }

        #region Protected methods

        protected MetaList()
        {
        }

        #endregion
    }
}
