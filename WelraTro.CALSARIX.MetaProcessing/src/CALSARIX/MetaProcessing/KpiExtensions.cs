/*
 * Lists the distinct dimension names a KPI formula uses. It parses the formula into a query tree
 * with a new attribute builder and no KPI resolver, then collects the dimension names from that
 * tree; parse errors reach the caller.
 */
using System.Collections.Generic;
using WelraTro.CALSARIX.Rql.Parser;
using WelraTro.Reporting;
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;

namespace WelraTro.CALSARIX.MetaProcessing
{
    public static class KpiExtensions
    {

        public static IEnumerable<string> GetDimensions(this Kpi kpi, ExpressionResolver expressionResolver)
        {
            NodeAttributeBuilder attributeNodeBuilder = new NodeAttributeBuilder();
            KpiVisitor kpiVisitor = new KpiVisitor(null, expressionResolver, attributeNodeBuilder);
            QueryNode kpiDefinition = kpiVisitor.ParseKpi(kpi);
            return new DimensionVisitor().GetUniqueDimensionNames(kpiDefinition);
        }
    }
}
