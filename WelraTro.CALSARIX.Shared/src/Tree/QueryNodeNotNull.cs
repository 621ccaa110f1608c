/*
 * Leaf node with fixed source text "*" and data type NotNull; because Convert is not overridden,
 * Value is also "*".
 */
namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeNotNull class.
    /// </summary>
    public class QueryNodeNotNull : QueryNodeLeaf
    {
        /// <inheritdoc/>
        public QueryNodeNotNull() : base("*") { }

        /// <inheritdoc/>
        public override LeafDataType DataType => LeafDataType.NotNull;

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitNotNull(this);
        }
    }
}
