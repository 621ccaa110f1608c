/*
 * Value-producing node for a call of a named function with any number of argument nodes. Accept
 * dispatches to VisitFunctionCallExpression.
 */
namespace WelraTro.CALSARIX.Shared.Tree
{
    public class QueryNodeFunctionCallExpression : QueryNodeAdditiveExpression
    {
        /// <summary>
        /// Constructs a QueryNodeFunctionCallExpression
        /// </summary>
        /// <param name="funcName">Name of function</param>
        /// <param name="funcParams">Parameters of function</param>
        public QueryNodeFunctionCallExpression(string funcName, params QueryNode[] funcParams)
        {
            FunctionName = funcName;
            // With no arguments, params gives an empty array. When an array is passed directly,
            // that same array is stored.
            FunctionParameters = funcParams;
        }

        public string FunctionName { get; set; }

        public QueryNode[] FunctionParameters { get; set; }

        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitFunctionCallExpression(this);
        }
    }
}
