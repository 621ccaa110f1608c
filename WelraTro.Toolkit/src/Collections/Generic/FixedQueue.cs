using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.Toolkit.Collections.Generic
{
    /// <summary>
    /// Generic queue with a fixed maximum number of items.
    /// </summary>
    /// <typeparam name="T">An individual <see cref="T:System.Type"/>.</typeparam>
    public class FixedQueue<T> : IEnumerable<T>
    {
        /// <summary>
        /// The maximum number of items that can be in the queue.
        /// </summary>
        private int _size;

        /// <summary>
        /// Setting a smaller value drops items from the end at once; setting the current value does
        /// nothing.
        /// </summary>
        public int Size
        {
            get
            {
                return _size;
            }
            set
            {
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                if (_size == value)
                {
                    return;
                }

                // Shrink before storing the new size so the trim uses the new limit rather than
                // the old one.
                if (value < _size)
                {
                    TrimToSize(value);
                }

                _size = value;
            }
        }

        /// <summary>
        /// The backing store of objects in the queue.
        /// </summary>
        private List<T> _items = new List<T>();

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedQueue{T}"/> class
        /// with a default size of 10.
        /// </summary>
        public FixedQueue() : this(10)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedQueue{T}"/> class.
        /// </summary>
        /// <param name="size">The maximum number of items that can
        /// be stored in the queue.</param>
        public FixedQueue(int size)
        {
            // The size is stored as given, with no range check here.
            _size = size;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedQueue{T}"/> class.
        /// </summary>
        /// <param name="items">The items to add to the queue.</param>
        /// <remarks>The queue capacity defaults to the number of
        /// items specified.</remarks>
        public FixedQueue(IEnumerable<T> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            // The capacity equals the number of items passed in, so an empty sequence gives a size
            // of 0.
            _items.AddRange(items);
            _size = _items.Count();
        }

        /// <summary>
        /// Adds an item to the start of the queue.
        /// </summary>
        /// <param name="item">The <see cref="T"/> to add to the queue.</param>
        public void Enqueue(T item)
        {
            // The newest item sits at index 0 and the oldest at the end, so eviction always
            // removes the last element.
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // Check if the item already exists.
            // If so, remove it before adding the item.
            int i = _items.FindIndex(p => p.Equals(item));
            // A duplicate is moved to the front rather than stored twice. Because the count does
            // not grow, nothing is evicted on this path.
            if (i >= 0)
            {
                _items.RemoveAt(i);
            }
            else if (_items.Count >= _size && _items.Count > 0)
            {
                // Remove the last item in the collection if it
                // exceeds the maximum.
                _items.RemoveAt(_items.Count - 1);
            }

            _items.Insert(0, item);
        }

        /// <summary>
        /// Adds an <see cref="IEnumerable{T}"/> to the
        /// start of the <see cref="FixedQueue{T}"/>.
        /// </summary>
        /// <param name="items">An <see cref="IEnumerable{T}"/> to place in the queue.</param>
        public void EnqueueRange(IEnumerable<T> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            // The sequence is enumerated several times (counting, the duplicate scan and the
            // insert), so it should give the same items on each pass.
            if (items.Count() < 1)
            {
                throw new ArgumentException(
                    "At least one item must be specified.", "items");
            }

            // Check each item in the collection.
            // If it has already been added, remove it.
            foreach (T item in items)
            {
                // Existing copies are removed first, so each incoming item ends up only at its new
                // position near the front.
                int i = _items.FindIndex(p => p.Equals(item));
                if (i >= 0)
                {
                    _items.RemoveAt(i);
                }
            }

            // The whole range keeps its own order at the front, ahead of the older items.
            _items.InsertRange(0, items);

            // Now trim to size.
            if (_items.Count > _size)
            {
                // Trimming removes the oldest items first, and removes incoming items only when
                // the range is larger than the size.
                TrimToSize(_size);
            }
        }

        /// <summary>
        /// Removes the described <see cref="T"/>
        /// from the queue.
        /// </summary>
        /// <param name="item">The <see cref="T"/> to remove from the queue.</param>
        public void Remove(T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            _items.Remove(item);
        }

        /// <summary>
        /// Performs trimming of the
        /// <see cref="FixedQueue{T}"/>
        /// if items exceeds the specified
        /// size.
        /// </summary>
        /// <param name="size">The number of items to which the <see cref="FixedQueue{T}"/>
        /// will be limited.</param>
        protected void TrimToSize(int size)
        {
            // Removes from the end so that the most recently added items survive.
            while (_items.Count > size && _items.Count > 0)
            {
                _items.RemoveAt(_items.Count - 1);
            }
        }

        #region IEnumerable<T> Members

        /// <summary>
        /// Gets an enumerator that iterates through the
        /// <see cref="FixedQueue{T}"/>.
        /// </summary>
        /// <returns>A <see cref="IEnumerator{T}"/> for the
        /// <see cref="FixedQueue{T}"/>.</returns>
        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)_items).GetEnumerator();
        }
        #endregion

        #region IEnumerable Members
        /// <summary>
        /// Gets an enumerator that iterates through the
        /// <see cref="FixedQueue{T}"/>.
        /// </summary>
        /// <returns>An <see cref="IEnumerator"/> for the
        /// <see cref="FixedQueue{T}"/>.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_items).GetEnumerator();
        }
        #endregion
    }
}
