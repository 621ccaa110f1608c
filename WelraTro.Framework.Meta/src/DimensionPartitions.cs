/*
 * Sorts incoming dimension sets into partitions. Each set goes into the first existing partition
 * it connects to, or else into a new partition appended at the end.
 */
using WelraTro.Toolkit;
using System.Collections;
using System.Collections.Generic;

namespace WelraTro.Framework.Meta
{
    public class DimensionPartitions : IEnumerable<ConnectedDimensions>
    {
        readonly List<ConnectedDimensions> _parts = new List<ConnectedDimensions>();

        /// <summary>
        /// 返回分区
        /// </summary>
        public int AddRange(IReadOnlyCollection<MetaDimension> dims)
        {
            // Only the first connected partition receives the set. For example, the first call
            // returns 0, and an unconnected second call returns 1. An empty set connects to
            // nothing and opens a new partition.
            int PartIndex = _parts.FindIndex(part => part.AreConnected(dims));
            ConnectedDimensions cd;
            if (PartIndex < 0)
            {
                PartIndex = _parts.Count;
                cd = new ConnectedDimensions();
                _parts.Add(cd);
            }
            else
            {
                cd = _parts[PartIndex];
            }
            cd.AddRange(dims);
            return PartIndex;
        }

        public bool IsEmpty => _parts.Count == 0;

        public IEnumerator<ConnectedDimensions> GetEnumerator()
        {
            return _parts.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_parts).GetEnumerator();
        }
    }
}
