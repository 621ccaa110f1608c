/*
 * Visitable list of factset group nodes. Accept dispatches to VisitFactsetGroupCollection, and
 * AddItem appends and returns the collection for chaining.
 */
namespace WelraTro.CALSARIX.Shared.Tree
{
    public class QueryNodeFactsetGroupCollection : QueryNodeCollection<QueryNodeFactsetGroup>
    {
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitFactsetGroupCollection(this);
        }

        public QueryNodeFactsetGroupCollection AddItem(QueryNodeFactsetGroup item)
        {
            Add(item);
            return this;
        }
    }
}
