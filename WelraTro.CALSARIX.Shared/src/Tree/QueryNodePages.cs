namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodePages class.
    /// </summary>
    public class QueryNodePages : QueryNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodePages" /> class.
        /// </summary>
        public QueryNodePages(QueryNodeIntegerConstant start = null, QueryNodeIntegerConstant pageLength = null, QueryNodeIntegerConstant maxPages = null)
        {
            // All three values are optional and stay null when the statement gives no paging.
            Start = start;
            MaxPages = maxPages;
            PageLength = pageLength;
        }

        /// <summary>
        /// Gets the maximum pages to return to the requestor.
        /// </summary>
        public QueryNodeIntegerConstant MaxPages { get; set; }

        /// <summary>
        /// Gets the page length.
        /// </summary>
        public QueryNodeIntegerConstant PageLength { get; set; }

        /// <summary>
        /// Gets the start page.
        /// </summary>
        public QueryNodeIntegerConstant Start { get; set; }

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Dispatches to the visitor's pages handler.
            return visitor.VisitPages(this);
        }
    }
}
