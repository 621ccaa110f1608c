using System.Collections.Generic;
using System.Diagnostics;
using WelraTro.Reporting.Rql;

namespace WelraTro.Reporting
{
    [DebuggerDisplay("{DimensionName,nq}: {TreesDimensionName,nq}/{TreeDimensionAttribute,nq}")]
    public class TreeDimensionInfo
    {
        /// <summary>
        /// Holds the field name "TreeId", so it is not an id value.
        /// </summary>
        public const string TreeId = "TreeId";

        /// <summary>
        /// The dimension over which a tree is specified.
        /// </summary>
        public string DimensionName { get; set; }
        
        /// <summary>
        /// The dimension which contains this tree
        /// </summary>
        public string TreesDimensionName { get; set; }

        /// <summary>
        /// The attribute of the dimension which enables matching of rows to the tree.
        /// </summary>
        public AttributeInfo TreeDimensionAttribute { get; set; }

        public string[] TreeAttributes { get; set; }

        public string GetTreeAttribute(TreeAttributeType type)
        {
            // Enum values start at 1, so a value of 1 reads TreeAttributes[0]. A 0 or out-of-range
            // value throws.
            return TreeAttributes[((int)type) - 1];
        }
    }

    public class TreeDimensionInfoCollection : List<TreeDimensionInfo>
    {

    }
}
