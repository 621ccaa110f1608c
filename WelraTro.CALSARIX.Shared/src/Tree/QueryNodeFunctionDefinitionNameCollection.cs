/*
 * Visitable list of function definition names. Accept dispatches to
 * VisitFunctionDefinitionNameCollection, and AddItem appends and returns the collection for
 * chaining.
 */
namespace WelraTro.CALSARIX.Shared.Tree
{
    public class QueryNodeFunctionDefinitionNameCollection : QueryNodeCollection<QueryNodeFunctionDefinitionName>
    {
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitFunctionDefinitionNameCollection(this);
        }

        public QueryNodeFunctionDefinitionNameCollection AddItem(QueryNodeFunctionDefinitionName item)
        {
            Add(item);
            return this;
        }
    }
}
