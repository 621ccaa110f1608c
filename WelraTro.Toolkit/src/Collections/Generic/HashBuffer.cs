/*
 * Remembers distinct items up to a bound and tells callers whether each one is new. The
 * constructor picks the add strategy once: a size of zero or less, or int.MaxValue, gives an
 * unbounded set, while any other size pairs the set with a queue so the oldest entry is dropped
 * when full.
 */
using System;
using System.Collections.Generic;

namespace WelraTro.Toolkit.Collections.Generic
{
    public class HashBuffer<T>
    {
        private readonly int _size;
        private readonly Queue<T> _list;
        private readonly HashSet<T> _entries;
        private readonly Func<T, bool> _addFunction;

        public HashBuffer(int size)
        {
            _size = size;

            if (size <= 0 || size == int.MaxValue)
            {
                _entries = new HashSet<T>(100);
                _addFunction = _entries.Add;
            }
            else
            {
                _list = new Queue<T>(size);
                _entries = new HashSet<T>(size);
                _addFunction = item =>
                {
                    if (_entries.Contains(item))
                        return false;
                    
                    // With size 2 holding a then b, adding c dequeues a and drops it from the set
                    // before storing c.
                    if (_entries.Count >= _size)
                    {
                        var oldest = _list.Dequeue();
                        _entries.Remove(oldest);
                    }

                    var added = _entries.Add(item);

                    if (added)
                        _list.Enqueue(item);

                    return added;
                };
            }
        }

        public bool TryAdd(T item)
        {
            return _addFunction(item);
        }

        public bool Contains(T item)
        {
            return _entries.Contains(item);
        }

        public int Count
        {
            get { return _entries.Count; }
        }

        public IEnumerable<T> Items
        {
            get
            {

                // Bounded buffers list items oldest first; unbounded ones follow the set's own
                // order.
                return (IEnumerable<T>)_list ?? _entries;
            }
        }
    }
}
