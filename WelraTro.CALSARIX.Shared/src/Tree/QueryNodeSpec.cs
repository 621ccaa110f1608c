namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeSpec class.
    /// </summary>
    public class QueryNodeSpec : QueryNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeSpec"/> class.
        /// </summary>
        /// <param name="distinct">if set to <c>true</c> [distinct].</param>
        /// <param name="top">The top.</param>
        public QueryNodeSpec(bool distinct = false, QueryNodeIntegerConstant top = null)
        {
            // Defaults give a non-distinct spec with no row limit.
            Distinct = distinct;
            Top = top;
        }

        /// <summary>
        /// Gets or sets a value indicating whether print distinct values only should be executed. The default value is
        /// <c>false</c>.
        /// </summary>
        public bool Distinct { get; set; }

        /// <summary>
        /// Gets the top.
        /// </summary>
        public QueryNodeIntegerConstant Top { get; set; }

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Dispatches to the visitor's spec handler.
            return visitor.VisitSpec(this);
        }

        /// <summary>
        /// Sets the distinct.
        /// </summary>
        /// <param name="distinct">The distinct.</param>
        /// <returns></returns>
        public QueryNodeSpec SetDistinct(bool distinct)
        {
            // Returns this spec for chained calls.
            Distinct = distinct;
            return this;
        }

        /// <summary>
        /// Sets the top.
        /// </summary>
        /// <param name="top">The top.</param>
        /// <returns></returns>
        internal QueryNodeSpec SetTop(QueryNodeIntegerConstant top)
        {
            // Internal overload takes the parsed constant directly; a null clears the limit.
            Top = top;
            return this;
        }

        /// <summary>
        /// Sets the top.
        /// </summary>
        /// <param name="top">The top.</param>
        /// <returns></returns>
        public QueryNodeSpec SetTop(int top)
        {
            // Public overload wraps a plain number in a new integer constant.
            Top = new QueryNodeIntegerConstant(top);
            return this;
        }
    }
}
