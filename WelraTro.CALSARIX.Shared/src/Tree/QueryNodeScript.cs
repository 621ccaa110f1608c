namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// This class represents an entire collection of statements that can be executed as a script.
    /// </summary>
    public class QueryNodeScript : QueryNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeScript"/> class.
        /// </summary>
        /// <param name="inner">The inner.</param>
        public QueryNodeScript(QueryNode inner = null)
        {
            // The inner node holds the script's statements and may be null.
            InnerExpression = inner;
        }

        /// <summary>
        /// Gets the inner expression.
        /// </summary>
        public QueryNode InnerExpression { get; set; }

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Dispatches to the visitor's script handler.
            return visitor.VisitScript(this);
        }
    }
}
