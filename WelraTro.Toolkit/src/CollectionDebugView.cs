/*
 * Wraps a collection that must not be null and, each time Items is read, copies its current
 * contents into a new array. RootHidden makes a debugger list those elements directly, without an
 * Items node.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace WelraTro.Toolkit
{
    public class CollectionDebugView<T>
    {
        // Fields
        private ICollection<T> m_collection;

        // Methods
        public CollectionDebugView(ICollection<T> collection)
        {
            // Null is rejected up front, so Items never reads from a null collection.
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            this.m_collection = collection;
        }

        // Properties
        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public T[] Items
        {
            get
            {
                T[] array = new T[this.m_collection.Count];
                this.m_collection.CopyTo(array, 0);
                return array;
            }
        }
    }
}
