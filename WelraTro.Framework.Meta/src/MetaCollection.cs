using System.Collections.Generic;
using System.Linq;

namespace WelraTro.Framework.Meta
{
    /// <summary>
    /// Manage a generic collection of named Meta Objects. 
    /// Provides reference from name of object to the object.
    /// </summary>
    public abstract class MetaCollection<T> : List<T> where T : MetaBase, new()
    {
        /// <summary>
        /// Static fields on a generic type hold one value for each T.
        /// </summary>
        public static string FullTypeName = typeof(T).ToString();
        /// <summary>
        /// Takes the text after the last dot. For example, "WelraTro.Framework.Meta.MetaDimension"
        /// gives "MetaDimension".
        /// </summary>
        public static string TypeName = FullTypeName.Substring(FullTypeName.LastIndexOf('.') + 1);

        protected Dictionary<string, T> NameDictionary;


        protected MetaCollection()
        {
            NameDictionary = new Dictionary<string, T>();
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Add an object to the collection. Use only in special cases (for standard lists, the Add should do it automatically). 
        /// </summary>
        public void Add(T a)
        {
            // The name may be made unique, so the object can be renamed on insertion. A duplicate
            // "Sales" becomes "Sales_1". Setting Name before indexing keeps the dictionary key in
            // step with the stored name.
            a.Name = CheckUniqueName(a.Name);
            NameDictionary.Add(a.Name, a);
            base.Add(a);
        }

        /// <summary>
        /// Add an object to the collection. Use only in special cases (for standard lists, the Add should do it automatically). 
        /// </summary>
        public void TryToAdd(T a)
        {
            // Unlike Add, a duplicate name is silently skipped and the object keeps its name.
            if (!NameDictionary.ContainsKey(a.Name))
            {
                NameDictionary.Add(a.Name, a);
                base.Add(a);
            }
        }

        /// <summary>
        /// Adds an object to the metamodel. Overwrites if it already exists. 
        /// </summary>
        public void AddOrOverwrite(T a)
        {
            AddOrOverwrite(a, true);
        }

        /// <summary>
        /// Adds an object to the metamodel. Overwrites if it already exists and the allowOverwrite parameter is set to true. 
        /// </summary>
        public void AddOrOverwrite(T a, bool overwrite)
        {
            if (NameDictionary.ContainsKey(a.Name) && overwrite)
            {
                // The old object's index is looked up before anything changes, so the replacement
                // takes the same position.
                T olda = NameDictionary[a.Name]; // Don't remove first; we need right index.

                int index = IndexOf(olda);
                this[index] = a;
                NameDictionary[a.Name] = a;
            }
            else
            {
                Add(a);
            }
        }

        public void Remove(T a)
        {
            NameDictionary.Remove(a.Name);
            base.Remove(a);
        }

        public void RemoveAt(int i)
        {
            T a = this[i];
            NameDictionary.Remove(a.Name);

            base.RemoveAt(i);
        }

        public void Clear()
        {
            NameDictionary.Clear();
            base.Clear();
        }

        public void Remove(string key)
        {
            T a = TryToGet(key);
            if (a != null)
            {
                Remove(a);
            }
        }

        public bool Contains(string key)
        {
            return NameDictionary.ContainsKey(key);
        }

        public bool ContainsExtension(string extensionName)
        {
            return (FindIndex(t => t.ContainsExtension(extensionName)) >= 0);
        }

        /// <summary>
        /// Returns the object with the specified name. 
        /// </summary>
        /// <exception cref="MetaModelException">If no object exists with the specified name.</exception>
        public T this[string key]
        {
            get
            {
                T foundItem;
                if (NameDictionary.TryGetValue(key, out foundItem))
                {
                    return foundItem;
                }

                // The message lists every name in the collection, so it can become long for large
                // collections.
                string names = string.Join(",", Names);
                throw new MetaModelException(GetType().Name + " of " + names + " is missing key " + key);
            }
        }

        public T TryToGet(string key)
        {
            T foundItem;
            NameDictionary.TryGetValue(key, out foundItem);
            return foundItem;
        }

        #region Naming conventions

        /// <summary>
        /// Called by T when name is about to change; ChangeName must return the new Name (and realize what to do with the new name)
        /// </summary>
        internal string ChangeName(T a, string newName)
        {
            string returnName = newName;

            if (a.Name != newName)
            {
                // Always name the object; use class name (lower cased, and with underscore) as default.

                if (!string.IsNullOrEmpty(a.Name))
                {
                    NameDictionary.Remove(a.Name);
                }

                if (string.IsNullOrEmpty(returnName) || NameDictionary.ContainsKey(returnName)) // Name must be unique within Dimension's attributes and within the full model.
                {
                    returnName = CheckUniqueName(returnName);
                }

                NameDictionary.Add(returnName, a);
            }

            return returnName;
        }

        public string CheckUniqueName(string nameBase)
        {
            // An empty base name yields the lower-cased type name plus "_". For example,
            // "metadimension_", then "metadimension__1".
            string namePart = string.IsNullOrEmpty(nameBase) ? TypeName.ToLower() + "_" : nameBase;
            int index = 1;
            string newName = namePart;

            // Suffixes count up from 1 until one is free, so the result is always unique in the
            // index.
            while (NameDictionary.ContainsKey(newName))
            {
                newName = string.Format("{0}_{1}", namePart, index);
                index++;
            }

            return newName;
        }

        public IEnumerable<string> Names
        {
            get
            {
                return this.Select(t => t.Name);
            }
        }

        #endregion

        public void SortByName()
        {
            // An ordinal sort is culture-independent; upper case sorts before lower case.
            Sort((x, y) => string.CompareOrdinal(x.Name, y.Name));
        }

        public void SortByNameIgnoreCase()
        {
            Sort((x, y) => string.Compare(x.Name, y.Name, System.StringComparison.CurrentCultureIgnoreCase));
        }
    }
}
