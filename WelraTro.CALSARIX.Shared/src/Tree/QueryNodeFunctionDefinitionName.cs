/*
 * Leaf holding a function definition name. DataType reports FunctionDefinitionName, and Accept
 * dispatches to VisitFunctionDefinitionName.
 */
namespace WelraTro.CALSARIX.Shared.Tree
{
    public class QueryNodeFunctionDefinitionName : QueryNodeLeaf
    {
        public QueryNodeFunctionDefinitionName(string source)
            : base(source)
        {
        }

        public override LeafDataType DataType
        {
            get { return LeafDataType.FunctionDefinitionName; }
        }

        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitFunctionDefinitionName(this);
        }
    }
}
