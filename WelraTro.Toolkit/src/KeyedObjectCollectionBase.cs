using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace WelraTro.Toolkit
{
    /// <summary>
    /// Collection of items indexed by their name.
    /// </summary>
    [DebuggerDisplay("Count={Count}")]
    public abstract class KeyedObjectCollectionBase<TKey, TValue>
        : ICollection<TValue>, IEnumerable<TValue>, IEnumerable, ICollection, IXmlSerializable
    {
        /// <summary>
        /// Gets count of items in collection.
        /// </summary>
        public int Count { get { return InternalList.Count; } }

        /// <summary>
        /// Gets a value indicating whether the collection is read-only. 
        /// <value>Returns <b>false</b> always.</value>
        /// </summary>
        public bool IsReadOnly { get { return false; } }

        /// <summary>
        /// Gets the keyed object with specified key. 
        /// </summary>
        /// <exception cref="System.Collections.Generic.KeyNotFoundException">If object with specified key does not exist in collection.</exception>
        public virtual TValue this[TKey key]
        {
            get
            {
                // Check first so a missing key reports the value type and key in the message
                // rather than the bare dictionary exception.
                if (!InternalList.ContainsKey(key))
                    throw new KeyNotFoundException(String.Format("{0} '{1}'", typeof(TValue), key));
                return InternalList[key];
            }
            // The setter adds or overwrites through InternalRemove and InternalAdd, and the key
            // must match the item's own key.
            set
            {
                if (!InternalList.Comparer.Equals(key, GetKey(value)))
                    throw new ArgumentException(String.Format("{0} '{1}'", typeof(TValue), key), nameof(key));
                Replace(key, value);
            }
        }

        /// <summary>
        /// Initializes collection.
        /// </summary>
        protected KeyedObjectCollectionBase()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes collection that uses the specified <see cref="IEqualityComparer{T}"/> to 
        /// compare obect keys.
        /// </summary>
        /// <param name="comparer">If null <see cref="EqualityComparer{T}.Default"/> is used.</param>
        protected KeyedObjectCollectionBase(IEqualityComparer<TKey> comparer)
        {
            // A null comparer makes Dictionary fall back to EqualityComparer<TKey>.Default.
            InternalList = new Dictionary<TKey, TValue>(comparer);
        }

        /// <summary>
        /// Determines if object is specified this collection. 
        /// </summary>
        /// <param name="item">Object to find.</param>
        /// <returns>true if the object is found this collection; otherwise, false.</returns>
        public bool Contains(TValue item)
        {
            // A null item is reported as absent rather than passed to GetKey.
            return (item != null) ? Contains(GetKey(item)) : false;
        }

        /// <summary>
        /// Determines if object is with the specified key exists in collection. 
        /// </summary>
        /// <param name="key">Key of the objec to find.</param>
        /// <returns>true if the object is found this collection; otherwise, false.</returns>
        public virtual bool Contains(TKey key)
        {
            return InternalList.ContainsKey(key);
        }

        /// <summary>
        /// Adds an object to the collection.
        /// </summary>
        /// <param name="obj">Object to add.</param>
        /// <exception cref="ArgumentException">An element with the same name already exists in the collection.</exception>
        public virtual void Add(TValue obj)
        {
            InternalAdd(GetKey(obj), obj);
        }

        /// <summary>
        /// Removes all objects from the collection.
        /// </summary>
        public virtual void Clear()
        {
            InternalClear();
        }

        /// <summary>
        /// Removes an object from the collection. 
        /// </summary>
        /// <param name="item">Object to remove.</param>
        /// <returns>true if object is successfully removed; otherwise, false.</returns>
        public virtual bool Remove(TValue item)
        {
            var key = GetKey(item);
            return InternalRemove(key);
        }

        /// <summary>
        /// Removes the value with the specified key from the <see cref="Dictionary{TKey,TValue}"/>. 
        /// </summary>
        /// <param name="key">Name of the object to remove.</param>
        /// <returns>true if object is successfully removed; otherwise, false.</returns>
        public virtual bool Remove(TKey key)
        {
            return InternalRemove(key);
        }

        /// <summary>
        /// Replaces object with new object.
        /// If no exising object is this collection with the same key exists then the new object is added.
        /// </summary>
        /// <param name="newItem">New object.</param>
        public void Replace(TValue newItem)
        {
            Replace(GetKey(newItem), newItem);
        }

        /// <summary>
        /// Replaces object with specified key with new object.
        /// If no exising object is this collection with the same key exists then the new object is added.
        /// </summary>
        /// <param name="key">Key of current item.</param>
        /// <param name="newItem">New object.</param>
        public void Replace(TKey key, TValue newItem)
        {
            // Remove first so Add never meets a duplicate key; a missing key is ignored and the
            // item is simply added.
            InternalRemove(key);
            InternalAdd(key, newItem);
        }

        /// <summary>
        /// Copies the entire collection to a compatible one-dimensional 
        /// <see cref="T:System.Array"/> , starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional array that is the destination of the 
        /// elements copied from this collection. The <see cref="T:System.Array"/>  must have 
        /// zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        /// <exception cref="T:System.ArgumentNullException">array is null.</exception>
        /// <exception cref="T:System.ArgumentOutOfRangeException">index is less than zero.</exception>
        /// <exception cref="T:System.ArgumentException">The number of elements in this collection 
        /// is greater than the available space between index and the end of array.</exception>
        public void CopyTo(TValue[] array, int index)
        {
            // Dictionary value order is not insertion order once items have been removed, so array
            // order is not guaranteed.
            InternalList.Values.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the objects in the collection to an array.
        /// </summary>
        /// <returns>Array containing copies of collection items.</returns>
        public TValue[] ToArray()
        {
            var arr = new TValue[Count];
            CopyTo(arr, 0);
            return arr;
        }

        /// <summary>
        /// Gets the value associated with the specified name.
        /// </summary>
        /// <param name="key">Key of value.</param>
        /// <param name="value">When this method returns, contains the value associated with the specified key, 
        /// if the key is found; otherwise, the default value for the type. This parameter is 
        /// passed uninitialized.</param>
        /// <returns>true if the collection contains an element with the specified name; 
        /// otherwise, false.</returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            return InternalList.TryGetValue(key, out value);
        }

        /// <summary>
        /// Gets key for object. 
        /// If object implements <see cref="IKeyedObject"/> then the call is delegated to it,
        /// otherwise derived classes must implement.  
        /// </summary>
        /// <param name="obj">Object to get key for.</param>
        /// <returns>Key for object.</returns>
        /// <exception cref="System.NotImplementedException">When the method is not overriden by the 
        /// parent class presuming an <see cref="IKeyedObject"/> is always implemented by the child class.</exception>
        protected virtual TKey GetKey(TValue obj)
        {
            // Overrides in derived classes skip this check; the base only works when TValue
            // carries its own key.
            if (obj is IKeyedObject<TKey> keyedObj)
                return keyedObj.GetKey();
            throw new NotImplementedException("Derived classes must override GetKey() if " + typeof(TValue).Name + " does not implement IKeyedObject.");
        }

        /// <summary>
        /// Gets the internal dictionary.
        /// </summary>
        protected Dictionary<TKey, TValue> InternalList { get; }

        /// <summary>
        /// Adds range of items to the collection.
        /// </summary>
        /// <param name="objs">Objects to add.</param>
        protected void InternalAddRange(IEnumerable<TValue> objs)
        {
            // Items added before a duplicate or failing key stay in the collection; there is no
            // rollback.
            foreach (var obj in objs)
                InternalAdd(GetKey(obj), obj);
        }

        /// <summary>
        /// Adds object with specified name to collection.
        /// </summary>
        /// <param name="key">Key of object to add.</param>
        /// <param name="obj">Object to add.</param>
        protected virtual void InternalAdd(TKey key, TValue obj)
        {
            // Derived classes hook here to keep side lists in step, so all adds must go through
            // this method.
            InternalList.Add(key, obj);
        }

        /// <summary>
        /// Removes object wiht thes specified key from collection.
        /// </summary>
        /// <param name="key">Key of object to remove.</param>
        /// <returns>true if object was successfully removed, otherwise false.</returns>
        protected virtual bool InternalRemove(TKey key)
        {
            return InternalList.Remove(key);
        }

        /// <summary>
        /// Removes all objects in the collection.
        /// </summary>
        protected void InternalClear()
        {
            InternalList.Clear();
        }

        /// <summary>
        /// Gets enumerator for collection.
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerator<TValue> GetEnumerator()
        {
            return InternalList.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // An empty element such as <List/> has no end tag, so reading the start tag alone
            // would leave the reader misplaced.
            if (!reader.IsEmptyElement)
            {
                var serializer = XmlUtils.GetSerializer(typeof(TValue));
                reader.ReadStartElement();
                // Each child element is one item; the loop stops at the closing tag of the
                // collection.
                while (reader.IsStartElement())
                {
                    var item = (TValue)serializer.Deserialize(reader);
                    // Goes through InternalAdd so derived bookkeeping also runs, and a duplicate
                    // key throws during load.
                    InternalAdd(GetKey(item), item);
                }
                reader.ReadEndElement();
            }
            else
            {
                reader.Read();
            }
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            var serializer = XmlUtils.GetSerializer(typeof(TValue));
            // Items are written with no wrapping element of their own, matching the loop in
            // ReadXml.
            foreach (var item in InternalList.Values)
                serializer.Serialize(writer, item);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            var col= (ICollection)InternalList.Values;
            col.CopyTo(array, index);
        }

        bool ICollection.IsSynchronized => false;

        /// <summary>
        /// Null SyncRoot means callers cannot lock on this collection through ICollection.
        /// </summary>
        object ICollection.SyncRoot => null;
    }
}
