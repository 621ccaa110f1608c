using System;
using System.Collections.Generic;
using System.Linq;

#nullable enable

namespace WelraTro.Toolkit
{
    /// <summary>
    /// A list of unique objects.
    /// </summary>
    /// <typeparam name="T">The type of objects in the list. Must implement IEquatable of the derived class.</typeparam>
    public class UniqueList<T> : List<T>
    {
        /// <summary>
        /// Constructs an empty list.
        /// </summary>
        public UniqueList() { }

        /// <summary>
        /// Constructs an empty list.
        /// </summary>
        public UniqueList(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// Constructs a list with item values copied from an IEnumerable.
        /// </summary>
        public UniqueList(IEnumerable<T> items)
        {
            // Routed through the new AddRange, so duplicates in the source are dropped and the
            // first occurrence kept.
            this.AddRange(items);
        }

        /// <summary>
        /// Adds an item to the list if an equivalent one is not already there.
        /// </summary>
        /// <param name="newObject">Value of derived class that implements IEquatable.</param>
        public new void Add(T newObject)
        {
            // The check uses List.Contains, a linear scan with the default equality comparer, so
            // each Add is O(n). Code calling through a List<T> reference gets base.Add, where
            // duplicates are allowed.
            if (!this.Contains(newObject))
            {
                base.Add(newObject);
            }
        }

        /// <summary>
        /// Gets the index of an item, appending it to the list if it is not already there.
        /// </summary>
        /// <param name="newOrExistingObject">An item that may, or may not, already exist in the list.</param>
        /// <returns>
        /// If the item already appears in the list, then the index of the item is returned.
        /// If the item does not already appear, then the item is appended to the list and its index is returned.
        /// </returns>
        public int GetIndexOf(T newOrExistingObject)
        {
            // Calls Equals on each stored item, so a null item in the list throws here.
            var existingIndex = FindIndex(i => i.Equals(newOrExistingObject));

            if (existingIndex >= 0)
            {
                return existingIndex;
            }

            // The index is taken before the append, so it is the position of the new item.
            existingIndex = Count;

            base.Add(newOrExistingObject);

            return existingIndex;
        }

        /// <summary>
        /// Appends elements from a collection to this one while keeping the new list unique.
        /// </summary>
        /// <param name="collection">A collection of objects to append elements from.</param>
        public new void AddRange(IEnumerable<T> collection)
        {
            foreach (var item in collection)
            {
                this.Add(item);
            }
        }
    }
}
