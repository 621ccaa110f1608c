namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeStatementCreate class.
    /// </summary>
    public class QueryNodeStatementCreate : QueryNodeStatement
    {
        #region Interface

        /// <summary>
        /// Gets the index.
        /// </summary>
        public QueryNodeIndex Index { get; set; }

        /// <summary>
        /// Gets or sets the retrieve query.
        /// </summary>
        public QueryNodeRetrieveQuery RetrieveQuery { get; set; }

        /// <summary>
        /// Gets or sets the table.
        /// </summary>
        public QueryNodeObjectQualified Table { get; set; }

        #endregion Interface

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeStatementCreate"/> class.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="index">The index.</param>
        /// <param name="query">The query.</param>
        public QueryNodeStatementCreate(QueryNodeObjectQualified table = null, QueryNodeIndex index = null,
            QueryNodeRetrieveQuery query = null)
        {
            // All parts are optional and null when omitted.
            Table = table;
            Index = index;
            RetrieveQuery = query;
        }

        #endregion Initialization

        #region IQueryNode

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Dispatches to the visitor's create handler.
            return visitor.VisitStatementCreate(this);
        }

        #endregion IQueryNode
    }
}
