using System.Diagnostics;

namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeKpiTerm class.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay()}")]
    public class QueryNodeKpiTerm : QueryNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeKpiTerm"/> class.
        /// </summary>
        /// <param name="term">The term.</param>
        /// <param name="functionDefinition">The function definition.</param>
        public QueryNodeKpiTerm(QueryNodeObjectQualified term, QueryNodeFunctionDefinitionName functionDefinition = null)
        {
            // Term is the qualified object; the function definition is optional and null when no
            // dimension function applies.
            Term = term;
            FunctionDefinition = functionDefinition;
        }

        /// <summary>
        /// Gets or sets the term.
        /// </summary>
        public QueryNodeObjectQualified Term { get; set; }

        /// <summary>
        /// Gets or sets the function definition. Value indicating that the kpi term value should be run against a kpi dimension function to produce additional matadata.
        /// </summary>
        public QueryNodeFunctionDefinitionName FunctionDefinition { get; set; }

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Dispatches to the visitor's KPI term handler.
            return visitor.VisitKpiTerm(this);
        }
    }
}
