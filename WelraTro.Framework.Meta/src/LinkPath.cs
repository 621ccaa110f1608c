/*
 * Ordered chain of links built by LinkTree, in which each step is expected to share a dimension
 * with the one before it.
 */
namespace WelraTro.Framework.Meta
{
    internal class LinkPath : LinkList
    {
        internal LinkPath(MetaDimension dim)
        {
        }

        internal LinkPath() 
        {
        }
        
        /// <summary>
        /// Copies the links into a new path, so LinkTree can keep adding to and removing from the
        /// original while it backtracks.
        /// </summary>
        internal LinkPath Clone()
        {
            LinkPath path = new LinkPath();
            path.AddRange(this);
            return path;
        }

        internal MetaDimensionList ViaDimensions
        {
            get
            {
                MetaDimensionList ret = new MetaDimensionList();
                for (int i = 1; i < Count; i++)
                {
                    // Takes the dimension each pair of neighboring links share, checking the later
                    // link's From side first: links A→B then B→C give [B]. A pair that shares no
                    // dimension adds nothing.
                    MetaDimension dim = this[i].FromDimension == this[i - 1].FromDimension 
                        || this[i].FromDimension == this[i - 1].ToDimension ? this[i].FromDimension 
                        : this[i].ToDimension == this[i - 1].FromDimension || this[i].ToDimension == this[i - 1].ToDimension 
                            ? this[i].ToDimension : null;
                    if (dim != null)
                        ret.Add(dim);
                }
                return ret;
            }
        }

        internal bool OneDirectionOnly
        {
            get
            {
                for (int i = 1; i < Count; i++)
                {
                    // False as soon as two neighbors share a From or a To dimension, which means
                    // the path runs against a link's direction; A→B then B→C stays
                    // one-directional.
                    if (this[i].FromDimension == this[i - 1].FromDimension 
                        || this[i].ToDimension == this[i - 1].ToDimension)
                        return false;
                }
                return true;
            }
        }
    }
}
