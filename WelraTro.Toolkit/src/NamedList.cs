using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Xml.Serialization;

namespace WelraTro.Toolkit
{
    /// <summary>
    /// List that supports indexing by name.
    /// </summary>
    [DebuggerDisplay("Count = {Count}: {System.String.Join(\",\",Names)}")]
    [DebuggerTypeProxy(typeof(CollectionDebugView<>))]
    public class NamedList<T>
        : INamedIndexer<T>, IList<T>
        where T:INamedObject
    {
        /// <summary>
        /// Name lookup mirrors InternalList; every change to one must be made to the other to keep
        /// them in step.
        /// </summary>
        private readonly Dictionary<string, T> _names = new Dictionary<string, T>();

        /// <summary>
        /// Gets the internal list.
        /// </summary>
        protected List<T> InternalList { get; } = new List<T>();

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedList{T}"/> class.
        /// </summary>
        public NamedList()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedList{T}"/> class.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public NamedList(IEnumerable<T> collection)
        {
            AddRange(collection);
        }

        /// <summary>
        /// Gets the names.
        /// </summary>
        /// <value>
        /// The names.
        /// </value>
        [XmlIgnore]
        public IEnumerable<string> Names { get { return _names.Keys; } }

        /// <summary>
        /// Gets the <see cref="T" /> with the specified name.
        /// </summary>
        /// <value>
        /// The <see cref="T"/>.
        /// </value>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public T this[string name]
        {
            get
            {
                T value=default(T);
                // Null or empty names return default(T) without throwing, since Dictionary rejects
                // null keys.
                if (!string.IsNullOrEmpty(name))
                _names.TryGetValue(name, out value);
                return value;
            }
        }

        /// <summary>
        /// Gets the unique name.
        /// </summary>
        /// <param name="initialName">The initial name.</param>
        /// <returns>Returns a unique name from the list of <see cref="INamedIndexer{T}" />.</returns>
        public virtual string GetUniqueName(string initialName) => NamedObject.GetUniqueName(initialName, (IEnumerable<INamedObject>)this);

        /// <summary>
        /// Removes all of the items from the list.
        /// </summary>
        public void Clear()
        {
            InternalList.Clear();
            _names.Clear();
        }

        /// <summary>
        /// Adds the speicifed item to the list.
        /// </summary>
        /// <param name="item">Item to add.</param>
        /// <exception cref="System.ArgumentException">Name cannot be null.</exception>
        public void Add(T item)
        {
            InternalAdd(item);
        }

        /// <summary>
        /// Adds the speicifed item to the list.
        /// </summary>
        /// <param name="item">Item to add.</param>
        /// <exception cref="System.ArgumentException">Name cannot be null.</exception>
        protected virtual void InternalAdd(T item)
        {
            // Checked here because Dictionary would throw ArgumentNullException; an empty name is
            // still allowed.
            if (item.Name == null)
                throw new System.ArgumentException("Name cannot be null.");

            // The name index is updated first so a duplicate name throws before the list changes.
            _names.Add(item.Name, item);
            InternalList.Add(item);
        }

        /// <summary>
        /// Adds the range.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public void AddRange(IEnumerable<T> collection)
        {
            foreach (var item in collection)
                Add(item);
        }

        /// <summary>
        /// Replaces an existing item, or adds a new one if does not exist in the current list.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Replace(T item)
        {
            Replace(item.Name, item);
        }

        /// <summary>
        /// Replaces an existing item, or adds a new one if does not exist in the current list.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="item">The item.</param>
        public void Replace(string name, T item)
        {
            // An unknown name gives default(T), whose index is -1, so the item is added instead.
            var t = this[name];
            var i = IndexOf(t);
            if (i > -1)
            {
                // Remove then insert at the same position so a renamed item keeps its place in the
                // list.
                RemoveAt(i);
                Insert(i, item);
            }
            else
                Add(item);
        }

        /// <summary>
        /// Sorts items by name.
        /// </summary>
        public virtual void Sort()
        {
            // Throws if any item has a null Name; the name index is unaffected by reordering.
            InternalList.Sort((l, r) => l.Name.CompareTo(r.Name));
        }

        /// <summary>
        /// Sorts the elements in the entire <see cref="T:System.Collections.Generic.List`1" /> using
        /// the specified comparison.
        /// </summary>
        /// <param name="comparison">The <see cref="T:System.Comparison`1" /> to use when comparing elements.</param>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="comparison" /> is null.</exception>
        public void Sort(System.Comparison<T> comparison)
        {
            InternalList.Sort(comparison);
        }

        /// <summary>
        /// Sorts the elements in the entire <see cref="T:System.Collections.Generic.List`1" /> using
        /// the specified comparer.
        /// </summary>
        /// <param name="comparer">The <see cref="T:System.Collections.Generic.IComparer`1" /> implementation to use when comparing elements,
        /// or null to use the default comparer <see cref="P:System.Collections.Generic.Comparer`1.Default" />.</param>
        /// <exception cref="T:System.InvalidOperationException">The default comparer <see cref="P:System.Collections.Generic.Comparer`1.Default" /> cannot find an
        /// implementation of the <see cref="T:System.IComparable`1" /> generic interface or the <see cref="T:System.IComparable" /> interface
        /// for type T.</exception>
        /// <exception cref="T:System.ArgumentException">The implementation of <paramref name="comparer" /> caused an error during the sort. For
        /// example, <paramref name="comparer" /> might not return 0 when comparing an item with itself.</exception>
        public void Sort(IComparer<T> comparer)
        {
            InternalList.Sort(comparer);
        }

        /// <summary>
        /// Copies items to a new array.
        /// </summary>
        /// <returns></returns>
        public T[] ToArray()
        {
            return InternalList.ToArray();
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this item.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this item.
        /// </returns>
        public override string ToString()
        {
            // Output looks like "a=1, b=2"; each value is written using its own ToString.
            return NameValueItem<T>.ToString(InternalList.Select(i => new NameValueItem<T>(i.Name, i)),", ","=");
        }

        /// <summary>
        /// Obtains an enumerator for the items.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<T> GetEnumerator()
        {
            return InternalList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return InternalList.GetEnumerator();
        }

        /// <summary>
        /// Searches for the specified T and returns the zero-based index of the
        /// first occurrence within the entire <see cref="T:System.Collections.Generic.List`1" />.
        /// </summary>
        /// <param name="item">The T to locate in the
        /// <see cref="T:System.Collections.Generic.List`1" />. The value can be null for reference types. </param>
        /// <returns>
        /// The zero-based index of the first occurrence of item within the entire
        /// <see cref="T:System.Collections.Generic.List`1" />, if found; otherwise, –1.
        /// </returns>
        public int IndexOf(T item)
        {
            return InternalList.IndexOf(item);
        }

        /// <summary>
        /// Searches for the specified name and returns the zero-based index of the
        /// first occurrence within the entire <see cref="T:System.Collections.Generic.List`1" />.
        /// </summary>
        /// <param name="name">The name to locate in the <see cref="T:System.Collections.Generic.List`1" />.</param>
        /// <returns>
        /// The zero-based index of the first occurrence of item within the entire
        /// <see cref="T:System.Collections.Generic.List`1" />, if found; otherwise, –1.
        /// </returns>
        public int IndexOf(string name)
        {
            var item = this[name];
            // A name not found gives default(T); for reference types its index is -1.
            return InternalList.IndexOf(item);
        }

        /// <summary>
        /// Inserts the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="item">The item.</param>
        public virtual void Insert(int index, T item)
        {
            // Unlike InternalAdd, a null name reaches Dictionary.Add and throws
            // ArgumentNullException.
            _names.Add(item.Name, item);
            InternalList.Insert(index, item);
        }

        /// <summary>
        /// Removes at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        public void RemoveAt(int index)
        {
            var item = InternalList[index];
            // Index lookup first so the name is known before the list entry disappears.
            _names.Remove(item.Name);
            InternalList.RemoveAt(index);
        }

        /// <summary>
        /// Gets or sets the <see cref="T" /> at the specified index.
        /// </summary>
        /// <value>
        /// The <see cref="T" />.
        /// </value>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public T this[int index]
        {
            get { return InternalList[index]; }
            set
            {
                // The old name is dropped before the duplicate check so an item may be replaced by
                // one with the same name.
                if (InternalList[index] != null)
                    _names.Remove(InternalList[index].Name);

                // If this throws, the old name has already left the index while the old item is
                // still in the list.
                if (_names.ContainsKey(value.Name))
                    throw new System.ArgumentException(string.Format("An item with the name '{0}' already exists.", value.Name));

                InternalList[index] = value;

                _names.Add(value.Name, value);
            }
        }

        /// <summary>
        /// Determines whether an item with the specified name exists in the list.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public bool Contains(string name)
        {
            // Null is checked here because Dictionary.ContainsKey throws on null keys.
            return name!=null && _names.ContainsKey(name);
        }

        /// <summary>
        /// Determines whether the list contains the speciifed item.
        /// </summary>
        /// <param name="item">The object to check for.</param>
        /// <returns></returns>
        public bool Contains(T item)
        {
            return Contains(item.Name);
        }

        /// <summary>
        /// Copies items to array.
        /// </summary>
        /// <param name="array">The array to copy items to.</param>
        /// <param name="arrayIndex">Index of the array to start copying at.</param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            InternalList.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets the number of items in the list.
        /// </summary>
        public int Count { get { return InternalList.Count; } }

        /// <summary>
        /// Gets a value indicating whether the list is read-only. Always returns <b>false</b>.
        /// </summary>
        /// <value>
        ///   <b>true</b> if this instance is read only; otherwise, <b>false</b>.
        /// </value>
        public bool IsReadOnly { get { return false; } }

        /// <summary>
        /// Removes the specified item from the list.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        public bool Remove(T item)
        {
            // The name is removed even when this exact item is not in the list, as long as another
            // item shares its name.
            _names.Remove(item.Name);
            return InternalList.Remove(item);
        }

        /// <summary>
        /// Removes the specified name from the list.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public bool Remove(string name)
        {
            // Looks up the stored instance so the reference removed from the list is the one that
            // was indexed.
            return _names.ContainsKey(name) && Remove(_names[name]);
        }
    }
}
