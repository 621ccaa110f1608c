/*
 * Index node holding an optional list of column identifiers. Accept dispatches to VisitIndex.
 */
namespace WelraTro.CALSARIX.Shared.Tree
{
    public class QueryNodeIndex : QueryNode
    {
        public QueryNodeIndex(QueryNodeIdentifierList indexColumns = null)
        {
            IndexColumns = indexColumns;
        }

        public QueryNodeIdentifierList IndexColumns { get; set; }

        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitIndex(this);
        }
    }
}
