// Stand-in for Infragistics.Shared (not available here): keyed sub-objects and their keyed collections.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Infragistics.Shared
{
    public class KeyedSubObjectBase
    {
        public string Key { get; set; }
        public object Tag { get; set; }
    }

    public class KeyedSubObjectsCollectionBase<T> : IEnumerable<T> where T : KeyedSubObjectBase
    {
        protected readonly List<T> m_items = new List<T>();

        public int Count { get { return m_items.Count; } }

        public T this[int index] { get { return m_items[index]; } }

        public T this[string key]
        {
            get
            {
                var item = m_items.Find(i => string.Equals(i.Key, key, StringComparison.OrdinalIgnoreCase));
                if (item == null) throw new KeyNotFoundException(key);
                return item;
            }
        }

        public bool Exists(string key)
        {
            return m_items.Exists(i => string.Equals(i.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        public int IndexOf(T item)
        {
            return m_items.IndexOf(item);
        }

        protected virtual void OnAdded(T item)
        {
        }

        protected virtual void OnRemoved(T item)
        {
        }

        public T Add(T item)
        {
            if (!string.IsNullOrEmpty(item.Key) && Exists(item.Key)) throw new ArgumentException("Key already exists: " + item.Key);
            m_items.Add(item);
            OnAdded(item);
            return item;
        }

        public void AddRange(T[] items)
        {
            foreach (var item in items) Add(item);
        }

        public void Remove(T item)
        {
            if (m_items.Remove(item)) OnRemoved(item);
        }

        public void RemoveAt(int index)
        {
            Remove(m_items[index]);
        }

        public void Clear()
        {
            while (m_items.Count > 0) RemoveAt(m_items.Count - 1);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return new List<T>(m_items).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
