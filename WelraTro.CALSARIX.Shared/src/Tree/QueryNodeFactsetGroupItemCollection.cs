/*
 * Visitable list of factset group item nodes. Accept dispatches to
 * VisitFactsetGroupItemCollection, and AddItem appends and returns the collection for chaining.
 */
namespace WelraTro.CALSARIX.Shared.Tree
{
    public class QueryNodeFactsetGroupItemCollection : QueryNodeCollection<QueryNodeFactsetGroupItem>
    {
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitFactsetGroupItemCollection(this);
        }

        public QueryNodeFactsetGroupItemCollection AddItem(QueryNodeFactsetGroupItem item)
        {
            Add(item);
            return this;
        }
    }
}
