/*
 * Leaf node with fixed source text "NULL" and data type Null; CreateConstant returns one for a
 * null object, and VisitNull handles it.
 */
namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeNull class.
    /// </summary>
    public class QueryNodeNull : QueryNodeLeaf
    {
        /// <inheritdoc/>
        public QueryNodeNull() : base("NULL") { }

        /// <inheritdoc/>
        public override LeafDataType DataType => LeafDataType.Null;

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitNull(this);
        }
    }
}
