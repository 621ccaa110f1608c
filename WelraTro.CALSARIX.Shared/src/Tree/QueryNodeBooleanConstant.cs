/*
 * Boolean literal leaf that stores its value as text through QueryNodeLeaf. BoolValue parses that
 * text back, and DataType reports Boolean.
 */
using System;

namespace WelraTro.CALSARIX.Shared.Tree
{
    public class QueryNodeBooleanConstant : QueryNodeLeaf
    {
        public QueryNodeBooleanConstant(string source)
            : base(source)
        {
        }

        /// <summary>
        /// bool.ToString() stores "True" or "False".
        /// </summary>
        public QueryNodeBooleanConstant(bool val)
            : base(val.ToString())
        {
        }

        public bool BoolValue
        {
            // Parses the stored text each time it is read. Text other than true or false, in any
            // letter case, makes Convert.ToBoolean throw FormatException.
            get { return System.Convert.ToBoolean(Value); }
        }

        public override LeafDataType DataType
        {
            get { return LeafDataType.Boolean; }
        }

        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitBooleanConstant(this);
        }
    }
}
