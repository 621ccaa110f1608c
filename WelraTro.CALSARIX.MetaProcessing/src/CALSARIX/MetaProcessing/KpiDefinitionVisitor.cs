/*
 * Walks a parsed KPI definition in one of two ways. HasFunctionDefinition only records whether any
 * function definition name node is reached. GetKpiQueryNode first stores the definition, the
 * default function definition, the expression resolver and the attribute builder in fields. It
 * then rebuilds the KPI tree as an ordinary query tree: KPI binary and unary nodes become plain
 * binary and unary expressions, and each term becomes a Sum aggregation. VisitKpiTerm reads those
 * fields, so GetKpiQueryNode must set them before any term is visited.
 */
using WelraTro.CALSARIX.Shared;
using WelraTro.Reporting;
using System.Collections.Generic;
using System.Linq;
using WelraTro.CALSARIX.Shared.Tree;
using WelraTro.Framework.Meta;

namespace WelraTro.CALSARIX.MetaProcessing
{
    public class KpiDefinitionVisitor : DefaultQueryVisitor
    {
        private INodeAttributeBuilder _attributeNodeBuilder;
        private QueryNodeFunctionDefinitionName _defaultFunctionDefinition;
        private ExpressionResolver _expressionSetResolver;
        private bool _hasFunctionDefinition;
        private QueryNodeKpiDefinition _kpiDefinition;

        public KpiDefinitionVisitor() : base(true, true)
        {
        }

        public bool HasFunctionDefinition(QueryNode kpiDefinition)
        {
            // Reset first, so a visitor that is used again does not report the previous tree's
            // result.
            _hasFunctionDefinition = false;
            kpiDefinition.Accept(this);
            return _hasFunctionDefinition;
        }

        public QueryNode GetKpiQueryNode(QueryNodeKpiDefinition kpiDefinition, QueryNodeFunctionDefinitionName funcDef, ExpressionResolver expressionSetResolver, INodeAttributeBuilder attributeNodeBuilder)
        {
            _kpiDefinition = kpiDefinition;
            _defaultFunctionDefinition = funcDef;
            _expressionSetResolver = expressionSetResolver;
            _attributeNodeBuilder = attributeNodeBuilder;
            return kpiDefinition.Accept(this);
        }

        public override QueryNode VisitFunctionDefinitionName(QueryNodeFunctionDefinitionName item)
        {
            _hasFunctionDefinition = true;
            return null; // we don't really want to return anything, we just want to know if it's there
        }

        public override QueryNode VisitKpiBinaryExpression(QueryNodeKpiBinaryExpression item)
        {
            var left = item.Left.Accept(this);
            var right = item.Right.Accept(this);

            return new QueryNodeBinaryExpression(left, right, item.Op);
        }

        public override QueryNode VisitKpiDefinition(QueryNodeKpiDefinition item)
        {
            return item.InnerExpression.Accept(this);
        }

        public override QueryNode VisitKpiTerm(QueryNodeKpiTerm item)
        {
            QueryNode factor = null;
            // The definition's formula type, not the term, decides how every term in it is built.
            switch (_kpiDefinition.KpiFormulaType)
            {
                case KpiFormulaType.Expressions:

                    var expressionSet = item.Term.QualifierIdentifier?.Value;
                    var expressionName = item.Term.ObjectIdentifier.Value;
                    // The qualifier is optional, so the expression set given to the resolver can
                    // be null; an expression that cannot be found throws instead of leaving a
                    // partial tree.
                    var expression = _expressionSetResolver(expressionSet, expressionName);
                    if (expression == null)
                    {
                        throw new CalsarixExpressionNotFoundException(expressionSet, expressionName);
                    }
                    var expressionToQueryNode = new ExpressionToQueryNode(_attributeNodeBuilder);
                    var expressionQueryNode = expressionToQueryNode.GetExpressionQueryNode(expression);

                    // Builds CASE WHEN expression THEN measure ELSE 0.0, so the KPI's measure
                    // counts only where the named expression holds and counts as zero elsewhere.
                    factor = new QueryNodeCaseExpression(
                        new List<QueryNodeWhenThenExpression>
                        {
                            new QueryNodeWhenThenExpression(
                                expressionQueryNode,
                                _attributeNodeBuilder.GetAttributeNode(
                                    _kpiDefinition.Measure,
                                    item.FunctionDefinition ?? _defaultFunctionDefinition, null))
                        },
                        new QueryNodeRealConstant("0.0"));
                    break;

                case KpiFormulaType.Measures:

                    // The term names the dimension attribute itself; the term's own function
                    // definition overrides the default.
                    factor = _attributeNodeBuilder.GetAttributeNode(
                        new QueryNodeDimensionAttribute(item.Term.QualifierIdentifier, item.Term.ObjectIdentifier),
                        item.FunctionDefinition ?? _defaultFunctionDefinition, null);
                    break;

            }

            // A formula type that matches neither case leaves factor null, and the term then
            // yields null instead of an aggregation.
            if (factor == null)
            {
                return null;
            }

            // Each term is summed, so a measures formula A + B becomes Sum(A) + Sum(B).
            return new QueryNodeAggregation(AggregationType.Sum, factor);
        }

        public override QueryNode VisitKpiUnaryExpression(QueryNodeKpiUnaryExpression item)
        {
            var visitedExpression = item.InnerExpression.Accept(this);
            return new QueryNodeUnaryExpression(visitedExpression, item.Operator);
        }
    }
}
