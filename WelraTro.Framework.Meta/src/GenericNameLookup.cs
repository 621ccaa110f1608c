/*
 * Indexes a model's dimensions by generic name. The constructor keeps only dimensions that have a
 * generic name themselves or at least one attribute with one. Both lookups search that filtered
 * list in order and return the first match, or null.
 */
using System.Collections.Generic;

namespace WelraTro.Framework.Meta
{
    public class GenericNameLookup
    {
        private readonly List<GenericNameInfo> _genericNameInfos;

        public GenericNameLookup(MetaModel calsarix)
        {
            _genericNameInfos = new List<GenericNameInfo>();

            calsarix.MetaDimensions.ForEach(dim =>
            {
                // A dimension without its own generic name is still kept when an attribute has
                // one, so FindAttribute can reach that attribute.
                var attributes = dim.DimensionAttributes.FindAll(attr => !string.IsNullOrEmpty(attr.GenericName));
                if (!string.IsNullOrEmpty(dim.GenericName) || attributes.Count > 0)
                    _genericNameInfos.Add(new GenericNameInfo(dim, attributes));
            });
        }

        public MetaDimension FindDimension(string genericName)
        {
            return _genericNameInfos.Find(g => g.Dimension.GenericName == genericName)?.Dimension;
        }

        public DimensionAttribute FindAttribute(MetaDimension dim, string genericName)
        {
            return _genericNameInfos.Find(g => g.Dimension == dim)?.Attributes.Find(attr => attr.GenericName == genericName);
        }        
    }
}
