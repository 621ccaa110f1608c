/*
 * Node declaring a variable of a given DeclareType, with an optional leaf value. HasValue tells
 * whether a value was given. Accept dispatches to VisitDeclare.
 */
namespace WelraTro.CALSARIX.Shared.Tree
{

    public class QueryNodeDeclare : QueryNode
    {
        public QueryNodeDeclare(DeclareType type, QueryNodeIdentifier variable, QueryNodeLeaf value = null)
        {
            DeclareType = type;
            VariableName = variable;
            VariableValue = value;
        }

        public DeclareType DeclareType { get; set; }

        public QueryNodeIdentifier VariableName { get; set; }

        public QueryNodeLeaf VariableValue { get; set; }

        public bool HasValue
        {
            // True only when a value leaf is present.
            get { return VariableValue != null; }
        }

        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitDeclare(this);
        }
    }
}
