/*
 * Integer literal leaf that stores its value as text. IntValue parses it as a 64-bit number, and
 * DataType reports Integer.
 */
using System;

namespace WelraTro.CALSARIX.Shared.Tree
{
    public class QueryNodeIntegerConstant : QueryNodeLeaf
    {
        public QueryNodeIntegerConstant(string source)
            : base(source)
        {
        }

        /// <summary>
        /// The int constructor always stores text that fits in an int.
        /// </summary>
        public QueryNodeIntegerConstant(int val)
            : base(val.ToString())
        {
        }

        public long IntValue
        {
            // Parsed on each read. The string constructor can hold values beyond the int range,
            // for example "5000000000", which still fit in a long. Non-numeric text throws
            // FormatException.
            get { return System.Convert.ToInt64(Value); }
        }

        public override LeafDataType DataType
        {
            get { return LeafDataType.Integer; }
        }

        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitIntegerConstant(this);
        }
    }
}
