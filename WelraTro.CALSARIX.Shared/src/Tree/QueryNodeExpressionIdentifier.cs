/*
 * Node for an ExpressionGroup.Expression name pair made of two optional identifier nodes.
 * SourceName joins them with a dot. Accept dispatches to VisitExpressionIdentifier.
 */
using System.Diagnostics;

namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// QueryNode refelecting ExpressionGroup.Expression
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay()}")]
    public class QueryNodeExpressionIdentifier : QueryNode
    {

        public QueryNodeExpressionIdentifier(QueryNodeIdentifier expressionGroup = null, QueryNodeIdentifier expressionName = null)
        {
            ExpressionGroup = expressionGroup;
            ExpressionName = expressionName;
        }

        public QueryNodeIdentifier ExpressionName { get; set; }

        public QueryNodeIdentifier ExpressionGroup { get; set; }

        /// <summary>
        /// Gives an empty string when there is no group, even if ExpressionName is set. With a
        /// group, ExpressionName must not be null.
        /// </summary>
        public string SourceName => ExpressionGroup != null
            ? ExpressionGroup.SourceValue + "." + ExpressionName.SourceValue
            : string.Empty;

        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitExpressionIdentifier(this);
        }
    }
}
