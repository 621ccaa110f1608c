/*
 * Generic list of child nodes that is itself a QueryNode, so typed collections can appear in the
 * tree. It wraps a private List and exposes add, remove, replace, insert, indexing and
 * enumeration. Its own Accept throws, so only subclasses that override Accept, such as the
 * attribute and configuration collections, can be visited.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WelraTro.CALSARIX.Shared.Tree
{
    public class QueryNodeCollection<T> : QueryNode, IEnumerable<T> where T: QueryNode
    {
        /// <summary>
        /// Created once and never reassigned. Clear empties it, but it stays the same list.
        /// </summary>
        private readonly List<T> _list = new List<T>();

        public QueryNodeCollection(IEnumerable<T> items = null)
        {
            // A null items argument gives an empty collection.
            if (items != null)
            {
                AddRange(items);
            }
        }

        /// <summary>
        /// Every visitable subclass overrides this with its own Visit method.
        /// </summary>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            throw new NotImplementedException("Accept cannot be called on QueryNodeCollection.");
        }

        /// <summary>
        /// Virtual so that subclasses can intercept additions. AddRange does not route through Add.
        /// </summary>
        public virtual void Add(T node)
        {
            _list.Add(node);
        }

        public virtual void AddRange(IEnumerable<T> nodes)
        {
            _list.AddRange(nodes);
        }

        public void Remove(T node)
        {
            _list.Remove(node);
        }

        /// <summary>
        /// The match predicate alone decides what is removed. The node argument is not consulted.
        /// </summary>
        public void RemoveAll(T node, Predicate<T> match)
        {
            _list.RemoveAll(match);
        }
        public void Clear()
        {
            _list.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        public void Replace(T originalNode, T replacementNode)
        {
            // IndexOf uses the items' Equals, so for attributes the first value-equal item is
            // replaced. When nothing matches, the index is -1 and the list indexer throws
            // ArgumentOutOfRangeException.
            var index = _list.IndexOf(originalNode);
            _list[index] = replacementNode;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        /// <summary>
        /// Read-only indexer. Use Replace or Insert to change the item at a position.
        /// </summary>
        public T this[int index]
        {
            get { return _list[index]; }
        }

        public void Insert(int index, T node)
        {
            _list.Insert(index, node);
        }
    }
}
