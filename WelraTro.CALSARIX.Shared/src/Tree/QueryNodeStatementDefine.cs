namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeStatementDefine class.
    /// </summary>
    public class QueryNodeStatementDefine : QueryNodeStatement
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
        /// Initializes a new instance of the <see cref="QueryNodeStatementDefine"/> class.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="index">The index.</param>
        /// <param name="query">The query.</param>
        public QueryNodeStatementDefine(QueryNodeObjectQualified table = null, QueryNodeIndex index = null,
            QueryNodeRetrieveQuery query = null)
        {
            // Same shape as the create and load statements; only the visitor method differs.
            Table = table;
            Index = index;
            RetrieveQuery = query;
        }

        #endregion Initialization

        #region IQueryNode.

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Dispatches to the visitor's define handler.
            return visitor.VisitStatementDefine(this);
        }

        #endregion IQueryNode.
    }
}
