using System.Collections.Generic;

namespace WelraTro.Toolkit
{
    /// <summary>
    /// Represents an ordered collection of keyed items. Indexed and keyed access with custom key value.
    /// </summary>
    public class OrderedObjectCollectionBase<TKey, TValue> : KeyedObjectCollectionBase<TKey, TValue>
    {
        /// <summary>
        /// Keeps insertion order alongside the keyed dictionary in the base class.
        /// </summary>
        private readonly IList<TValue> _list = new List<TValue>();

        /// <summary>
        /// Gets the <see cref="TValue"/> at the specified index.
        /// </summary>
        public TValue this[int index] { get { return _list[index]; } }

        /// <summary>
        /// Adds object with specified name to collection.
        /// </summary>
        /// <param name="key">Key of object to add.</param>
        /// <param name="obj">Object to add.</param>
        protected override void InternalAdd(TKey key, TValue obj)
        {
            // Added to the list before the dictionary, so a duplicate key leaves the item in the
            // list while the add throws.
            _list.Add(obj);
            base.InternalAdd(key, obj);
        }

        /// <summary>
        /// Removes object with the specified key from collection.
        /// </summary>
        /// <param name="key">Key of object to remove.</param>
        /// <returns>true if object was successfully removed, otherwise false.</returns>
        protected override bool InternalRemove(TKey key)
        {
            // Looks up the stored object by key, then removes its first equal occurrence from the
            // list.
            if (TryGetValue(key, out TValue obj))
                _list.Remove(obj);
            return base.InternalRemove(key);
        }

        /// <summary>
        /// Removes all objects from the collection.
        /// </summary>
        public override void Clear()
        {
            _list.Clear();
            base.Clear();
        }

        /// <summary>
        /// Gets enumerator for collection.
        /// </summary>
        /// <returns></returns>
        public override IEnumerator<TValue> GetEnumerator()
        {
            // Enumerates in insertion order rather than dictionary order.
            return _list.GetEnumerator();
        }
    }

    /// <summary>
    /// Represents an ordered collection of keyed items. Indexed and keyed access where item name is key.
    /// </summary>
    public class OrderedObjectCollection<T> : OrderedObjectCollectionBase<string, T>
        where T : INamedObject
    {
        /// <summary>
        /// Gets key for object.
        /// </summary>
        /// <param name="obj">Object to get key for.</param>
        /// <returns>Key for object.</returns>
        protected override string GetKey(T obj)
        {
            // Keys are case-sensitive, since the base is built with the default comparer.
            return obj.Name;
        }
    }
}
