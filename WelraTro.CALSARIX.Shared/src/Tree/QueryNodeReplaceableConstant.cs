/*
 * Leaf node that keeps the caller's text unchanged, since Convert is not overridden, and is tagged
 * ReplacableConstant so VisitReplaceableConstant can handle it apart from other constants.
 */
namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeReplaceableConstant class.
    /// </summary>
    public class QueryNodeReplaceableConstant : QueryNodeLeaf
    {
        /// <inheritdoc/>
        public QueryNodeReplaceableConstant(string source) : base(source) { }

        /// <inheritdoc/>
        public override LeafDataType DataType => LeafDataType.ReplacableConstant;

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitReplaceableConstant(this);
        }
    }
}
