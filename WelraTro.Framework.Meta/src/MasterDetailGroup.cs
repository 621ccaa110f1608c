/*
 * Group of factsets in which the first one added is the master and the later ones are details,
 * each held once.
 */
using System.Linq;

namespace WelraTro.Framework.Meta
{
    public class MasterDetailGroup : MetaDimensionList
    {
        public MasterDetailGroup(MetaDimension masterFactset)
        {
            Add(masterFactset);
        }

        public void TryAddDetail(MetaDimension detailFactset)
        {
            if (!Contains(detailFactset))
                Add(detailFactset);
        }

        public MetaDimension Master
        {
            get { return Count > 0 ? this[0] : null; }
        }

        public bool ContainsCombinedDimensions
        {
            get
            {
                // True when any member, the master included, is based on combined dimensions.
                return this.Any(dim => dim.BasedOnType == BasedOnType.CombinedDimensions);
            }
        }
    }
}
