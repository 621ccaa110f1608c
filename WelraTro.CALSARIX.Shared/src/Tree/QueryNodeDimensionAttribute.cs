/*
 * Node for a Dimension.Attribute name pair made of two identifier nodes, with either part optional
 * in the constructor. SourceName and FullName join the parts with a dot. Accept dispatches to
 * VisitDimensionAttribute.
 */
using System.Diagnostics;

namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// QueryNode refelecting Dimension.Attribute
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay()}")]
    public class QueryNodeDimensionAttribute : QueryNode
    {

        public QueryNodeDimensionAttribute(QueryNodeIdentifier dimension = null, QueryNodeIdentifier attribute = null)
        {
            Attribute = attribute;
            Dimension = dimension;
        }

        /// <summary>
        /// Wraps both strings in identifier nodes.
        /// </summary>
        public QueryNodeDimensionAttribute(string dimension, string attribute)
            : this(new QueryNodeIdentifier(dimension), new QueryNodeIdentifier(attribute))
        {
        }

        public QueryNodeIdentifier Attribute { get; set; }

        public QueryNodeIdentifier Dimension { get; set; }

        /// <summary>
        /// Drops the dimension part when Dimension is null, for example giving "Amount" instead of
        /// "Sales.Amount". Attribute must not be null.
        /// </summary>
        public string SourceName => Dimension != null
            ? Dimension.SourceValue + "." + Attribute.SourceValue
            : Attribute.SourceValue;
      
        /// <summary>
        /// Unlike SourceName, this reads Dimension.Value with no null check, so a missing dimension
        /// throws NullReferenceException.
        /// </summary>
        public string FullName => $"{Dimension.Value}.{Attribute.Value}";

        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitDimensionAttribute(this);
        }
    }
}
