/*
 * Turns each filter group of a reporting expression into an Rql predicate node and joins them from
 * left to right with AND. For example, groups A, B and C give ((A AND B) AND C), and an expression
 * with no groups gives null.
 */
using WelraTro.CALSARIX.Rql.Parser;
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;
using WelraTro.Reporting;
using WelraTro.Reporting.Rql;

namespace WelraTro.CALSARIX.MetaProcessing
{
	public class ExpressionToQueryNode
	{
		private readonly INodeAttributeBuilder _attributeNodeBuilder;

		public ExpressionToQueryNode(INodeAttributeBuilder attributeNodeBuilder)
		{
			_attributeNodeBuilder = attributeNodeBuilder;
		}

		public QueryNodePredicateExpression GetExpressionQueryNode(Expression expression)
		{
			var visitor = new RqlStatementToQueryNodeVisitor(true, _attributeNodeBuilder);
			QueryNodePredicateExpression result = null;
			foreach (var group in expression.FilterGroups)
			{
				var rqlExpression = group.Filters.GetConditionStatement().Conditions.Accept(visitor);
				var expr = (QueryNodePredicateExpression) rqlExpression;
				// The first group becomes the result as it is, and each later group wraps the
				// result so far as its left side.
				result = result == null ? expr : new QueryNodeAndOrExpression(result, expr, "AND");
			}
			return result;
		}
	}
}
