using System.Diagnostics;

namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeKpiItem class.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay()}")]
    public class QueryNodeKpiItem : QueryNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeKpiItem"/> class.
        /// </summary>
        /// <param name="kpi">The kpi.</param>
        /// <param name="funcDef">The func definition.</param>
        public QueryNodeKpiItem(QueryNodeKpiIdentifier kpi, QueryNodeFunctionDefinitionName funcDef = null)
        {
            // The KPI and function name are fixed after construction; only the inner expression
            // can be replaced later.
            Kpi = kpi;
            FunctionDefinitionName = funcDef;
        }

        /// <summary>
        /// Gets the kpi.
        /// </summary>
        public QueryNodeKpiIdentifier Kpi { get; }

        /// <summary>
        /// Gets value indicating the function name that should be used to exposed the metadata inside the kpi if any.
        /// </summary>
        public QueryNodeFunctionDefinitionName FunctionDefinitionName { get; }

        /// <summary>
        /// Gets or sets the inner expression.
        /// </summary>
        public QueryNode InnerExpression { get; set; }

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Dispatches to the visitor's KPI item handler.
            return visitor.VisitKpiItem(this);
        }
    }
}
