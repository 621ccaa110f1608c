using System.Collections.Generic;

namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// A list of statement query nodes.
    /// </summary>
    public class QueryNodeStatementList : QueryNode
    {
        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeStatementList"/> class.
        /// </summary>
        public QueryNodeStatementList()
        {
            // Starts empty so AddStatement can append directly.
            Statements = new List<QueryNodeStatement>();
        }

        #endregion Initialization

        #region Interface

        /// <summary>
        /// Gets the statements.
        /// </summary>
        /// <value>
        /// The statements.
        /// </value>
        public List<QueryNodeStatement> Statements { get; set; }

        #endregion Interface

        #region IQueryNode

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Dispatches to the visitor's statement list handler.
            return visitor.VisitStatementList(this);
        }

        /// <summary>
        /// Adds the statement.
        /// </summary>
        /// <param name="statement">The statement.</param>
        /// <returns></returns>
        public QueryNodeStatementList AddStatement(QueryNodeStatement statement)
        {
            // Statements keep the order they were added in; returns this list for chaining.
            Statements.Add(statement);
            return this;
        }

        #endregion IQueryNode
    }
}
