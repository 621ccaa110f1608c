using System.Diagnostics;

namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeKpiDefinition class.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay()}")]
    public class QueryNodeKpiDefinition : QueryNodeStatement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeKpiDefinition"/> class.
        /// </summary>
        public QueryNodeKpiDefinition(KpiFormulaType formulaMode, QueryNodeDimensionAttribute measure = null)
        {
            // The inner expression is not set here; it is attached later through
            // SetInnerExpression, so it stays null until then.
            KpiFormulaType = formulaMode;
            // Measure is optional and left null when the definition is not tied to a data item.
            Measure = measure;
        }

        /// <summary>
        /// Gets the inner expression.
        /// </summary>
        public QueryNode InnerExpression { get; set; }

        /// <summary>
        /// Gets the KPI formula mode to be used.
        /// </summary>
        public KpiFormulaType KpiFormulaType { get; set; }

        /// <summary>
        /// Gets the data item in which the resulting KPI gets associated with.
        /// </summary>
        public QueryNodeDimensionAttribute Measure { get; set; }

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitKpiDefinition(this);
        }

        /// <summary>
        /// Sets the inner.
        /// </summary>
        /// <param name="expr"></param>
        /// <returns></returns>
        public QueryNodeKpiDefinition SetInnerExpression(QueryNode expr)
        {
            // Returns this instance so the parser can chain the call right after construction.
            InnerExpression = expr;
            return this;
        }
    }
}
