/*
 * Turns KPI formulas into query trees. ParseKpi wraps the stored formula in a KPI header chosen by
 * its formula mode, parses that text with the RQL parser and passes the resulting KPI definition
 * to KpiDefinitionVisitor. When a larger query is visited, a unary expression that wraps a KPI
 * reference is looked up through the KPI resolver, and its inner expression is replaced by that
 * KPI's parsed tree.
 */
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;
using WelraTro.Reporting;

namespace WelraTro.CALSARIX.MetaProcessing
{
    using Rql.Parser;

    public class KpiVisitor: DefaultQueryVisitor
    {
        private readonly INodeAttributeBuilder _attributeNodeBuilder;
        private readonly ExpressionResolver _expressionResolver;
        private readonly KpiResolver _kpiResolver;

        public KpiVisitor(KpiResolver kpiResolver, ExpressionResolver expressionResolver, INodeAttributeBuilder attributeNodeBuilder)
        {
            _kpiResolver = kpiResolver;
            _expressionResolver = expressionResolver;
            _attributeNodeBuilder = attributeNodeBuilder;
        }

        public override QueryNode VisitUnaryExpression(QueryNodeUnaryExpression item)
        {
            var kpiItem = item.InnerExpression as QueryNodeKpiItem;
            if (kpiItem == null)
            {
                // Not a KPI
                return base.VisitUnaryExpression(item);
            }

            // The resolver is given the group name and the qualified name group.name, e.g. Sales
            // and Sales.Margin.
            var kpi = _kpiResolver(((QueryNodeLeaf) kpiItem.Kpi.KpiGroup).Value,
                ((QueryNodeLeaf) kpiItem.Kpi.KpiGroup).Value+"."+((QueryNodeLeaf) kpiItem.Kpi.KpiName).Value
                );

            // The replacement is made in place on the unary node, not passed back through the
            // return value.
            item.InnerExpression = ParseKpi(kpi);

            return null;
        }

        public QueryNode ParseKpi(Kpi kpi)
        {
            string kpiDefinition = null;
            switch (kpi.KpiFormulaMode)
            {
                case KpiFormulaMode.Expressions:
                    // Expressions mode puts the KPI's measure between the header and the formula,
                    // e.g. KPI EXPRESSIONS M f; measures mode has only the formula after the
                    // header.
                    kpiDefinition = @"KPI EXPRESSIONS " + kpi.Measure + " " + kpi.Formula;
                    break;
                case KpiFormulaMode.Measures:
                    kpiDefinition = @"KPI MEASURES " + kpi.Formula;
                    break;
            }

            // Get the query node for the formula
            RqlParser parser = new RqlParser();
            IQueryTree qnp = parser.GetQueryTree(kpiDefinition, _attributeNodeBuilder, null);
            // This cast throws if the parsed root does not wrap a KPI definition.
            var kpiDefinitionQueryNode = (QueryNodeKpiDefinition)qnp.Root.InnerExpression;
     
            // Process the kpi definition into the correct syntax
            KpiDefinitionVisitor visitor = new KpiDefinitionVisitor();
            // No default function definition is passed, so only functions written on the terms
            // themselves apply.
            return visitor.GetKpiQueryNode(kpiDefinitionQueryNode, null, _expressionResolver, _attributeNodeBuilder);

        }
    }
}
