/*
 * Holds one group of dimensions treated as connected and lets a caller test whether a new set of
 * dimensions belongs to that group. AreConnected first checks whether any candidate is already
 * held, and only then asks each candidate's model whether it links to a held dimension.
 */
using WelraTro.Toolkit;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.Framework.Meta
{
    public class ConnectedDimensions : IEnumerable<MetaDimension>
    {
        readonly UniqueList<MetaDimension> _dims = new UniqueList<MetaDimension>();

        internal void AddRange(IEnumerable<MetaDimension> dims)
        {
            _dims.AddRange(dims);
        }

        private bool IsLinked(MetaDimension newDim)
        {
            var model = newDim.Model;
            foreach (var dim in _dims)
                if (model.AreConnected(dim, newDim))
                    return true;

            return false;
        }

        /// <summary>
        /// Returns false for an empty collection. The cheap membership pass runs before any model
        /// lookups.
        /// </summary>
        internal bool AreConnected(IReadOnlyCollection<MetaDimension> dims)
        {
            //直接连接
            foreach (var item in dims)
                if (_dims.Contains(item)) return true;
            //间接连接
            foreach (var item in dims)
                if (IsLinked(item)) return true;
            return false;
        }

        public IEnumerable<string> Dimensions => this.Select(dim => dim.Name);

        public IEnumerator<MetaDimension> GetEnumerator()
        {
            return _dims.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _dims.GetEnumerator();
        }
    }
}
