using System.Diagnostics;

namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeKpiIdentifier class.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay()}")]
    public class QueryNodeKpiIdentifier : QueryNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeKpiIdentifier"/> class.
        /// </summary>
        /// <param name="kpiGroup">The kpi group.</param>
        /// <param name="kpiName">The kpi name.</param>
        public QueryNodeKpiIdentifier(QueryNodeIdentifier kpiGroup = null, QueryNodeIdentifier kpiName = null)
        {
            // Both parts may be null; SourceName then yields an empty string when the group is
            // null.
            KpiGroup = kpiGroup;
            KpiName = kpiName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeKpiIdentifier"/> class.
        /// </summary>
        /// <param name="kpiGroup">The kpi group.</param>
        /// <param name="kpiName">The kpi name.</param>
        public QueryNodeKpiIdentifier(string kpiGroup, string kpiName)
        {
            // Wraps raw strings as identifiers, so both parts are always non-null after this
            // constructor.
            KpiGroup = new QueryNodeIdentifier(kpiGroup);
            KpiName = new QueryNodeIdentifier(kpiName);
        }

        /// <summary>
        /// Gets or sets the name of the kpi.
        /// </summary>
        public QueryNodeIdentifier KpiName { get; set; }

        /// <summary>
        /// Gets or sets the kpi group.
        /// </summary>
        public QueryNodeIdentifier KpiGroup { get; set; }

        /// <summary>
        /// Gets the name of the source.
        /// </summary>
        public string SourceName => KpiGroup != null ? (KpiGroup.SourceValue + "." + KpiName.SourceValue) : string.Empty;

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // SourceName joins group and name with a dot, for example "Sales" and "Margin" give
            // "Sales.Margin"; a null name with a set group would throw.
            return visitor.VisitKpiIdentifier(this);
        }
    }
}
