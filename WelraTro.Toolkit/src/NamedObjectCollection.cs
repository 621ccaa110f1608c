using System;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.Toolkit
{
    /// <summary>
    /// Collection of named items.
    /// </summary>
    public class NamedObjectCollection<T> : KeyedObjectCollectionBase<string, T> , INamedIndexer<T>
        where T : INamedObject
    {
        /// <summary>
        /// Initializes
        /// </summary>
        public NamedObjectCollection()
        {
        }

        /// <summary>
        /// Initializes
        /// </summary>
        /// <param name="ignoreCase">A value indicating whether item name is case-sensitive. Default is false.</param>
        public NamedObjectCollection(bool ignoreCase):base(ignoreCase? StringComparer.InvariantCultureIgnoreCase: null)
        {
        }

        /// <summary>
        /// Initializes
        /// </summary>
        /// <param name="collection"></param>
        public NamedObjectCollection(IEnumerable<T> collection)
        {
            // The default comparer applies here, so names are case-sensitive.
            AddRange(collection);
        }

        /// <summary>
        /// Gets key for object, which is the name of the object.
        /// </summary>
        /// <param name="obj">Object to get key for.</param>
        /// <returns>Key for object.</returns>
        protected override string GetKey(T obj)
        {
            // Overrides the IKeyedObject path; a null Name makes the dictionary throw.
            return obj.Name;
        }

        /// <summary>
        /// Adds range of items to collection.
        /// </summary>
        /// <param name="items">Items to add.</param>
        public void AddRange(IEnumerable<T> items)
        {
            // A null sequence is ignored, but items go through InternalAdd, bypassing the blank
            // and duplicate checks in Add.
            if (items != null)
                InternalAddRange(items);
        }

        /// <summary>
        /// Adds an object to the collection.
        /// </summary>
        /// <param name="item">Object to add.</param>
        /// <exception cref="T:System.InvalidOperationException">The name is blank or an element with the same name already exists in the collection.</exception>
        public override void Add(T item)
        {
            // Checked up front so callers get InvalidOperationException rather than the
            // dictionary's ArgumentException.
            if (string.IsNullOrEmpty(item.Name))
                throw new System.InvalidOperationException("Item name cannot be blank.");
            if (Contains(item.Name))
                throw new System.InvalidOperationException("An item with name: " + item.Name + " already exists.");

            InternalAdd(item.Name,item);
        }

        /// <summary>
        /// Removes an item from the list.
        /// </summary>
        /// <returns>true if the item is successfully removed; otherwise, false.
        /// This method also returns false if <paramref name="itemName"/> is null or empty.
        /// </returns>
        public override bool Remove(string itemName)
        {
            // Null would make Dictionary.Remove throw, so blank names report not removed.
            if (string.IsNullOrEmpty(itemName))
                return false;
            return InternalRemove(itemName);
        }
    }

    /// <summary>
    /// Collection of <see cref="NameValueItem"/> items.
    /// </summary>
    public class NameValueItemCollection : NamedObjectCollection<NameValueItem>
    {
        /// <summary>
        /// Initializes
        /// </summary>
        public NameValueItemCollection()
        {
        }

        /// <summary>
        /// Initializes
        /// </summary>
        /// <param name="ignoreCase">A value indicating whether item name is case-sensitive. Default is false.</param>
        public NameValueItemCollection(bool ignoreCase) : base(ignoreCase)
        {
        }

        /// <summary>
        /// Gets the objec for the specified name.
        /// </summary>
        /// <param name="key">Name/key of object.</param>
        /// <returns>The value of the specified object.</returns>
        public object this[string key]
        {
            // Throws KeyNotFoundException for a missing name instead of returning null.
            get { return base[key].Value; }
            // Assigning always stores a new item, replacing any existing one under that key.
            set { base[key] = new NameValueItem(key, value); }
        }

        /// <summary>
        /// Adds a new name/value item to collection.
        /// </summary>
        /// <param name="name">Name of item.</param>
        /// <param name="value">Value of item.</param>
        public void Add(string name, object value)
        {
            Add(new NameValueItem(name, value));
        }
    }
}
