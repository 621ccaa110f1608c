namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// A declare statement node.
    /// </summary>
    public class QueryNodeStatementDeclare : QueryNodeStatement
    {
        #region Interface

        /// <summary>
        /// Gets the names.
        /// </summary>
        /// <value>
        /// The names.
        /// </value>
        public QueryNodeDeclareList DeclareList { get; set; }

        #endregion Interface

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeStatementDeclare"/> class.
        /// </summary>
        /// <param name="declares">The declares.</param>
        public QueryNodeStatementDeclare(QueryNodeDeclareList declares)
        {
            // The declare list is stored as given and may be null.
            DeclareList = declares;
        }
        #endregion Initialization

        #region IQueryNode

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Dispatches to the visitor's declare handler.
            return visitor.VisitStatementDeclare(this);
        }

        #endregion IQueryNode
    }
}
