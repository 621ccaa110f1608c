/*
 * Visitable list of configuration nodes. Accept dispatches to VisitConfigurationCollection, and
 * AddItem appends and returns the collection for chaining.
 */
namespace WelraTro.CALSARIX.Shared.Tree
{
    public class QueryNodeConfigurationCollection : QueryNodeCollection<QueryNodeConfiguration>
    {
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitConfigurationCollection(this);
        }

        public QueryNodeConfigurationCollection AddItem(QueryNodeConfiguration item)
        {
            Add(item);
            return this;
        }
    }
}
