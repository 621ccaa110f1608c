using System.Collections.Generic;
using System.Diagnostics;

namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeRangeExpression class.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay()}")]
    public class QueryNodeRangeExpression : QueryNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeRangeExpression"/> class.
        /// </summary>
        public QueryNodeRangeExpression()
        {
            // Starts empty so AddElement can append directly.
            Elements = new List<QueryNodeRangeElement>();
        }

        /// <summary>
        /// Gets the elements.
        /// </summary>
        /// <value>
        /// The elements.
        /// </value>
        public List<QueryNodeRangeElement> Elements { get; set; }

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Dispatches to the visitor's range handler.
            return visitor.VisitRangeExpression(this);
        }

        /// <summary>
        /// Adds the element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>QueryNodeRangeExpression</returns>
        public QueryNodeRangeExpression AddElement(QueryNodeRangeElement element)
        {
            // Null elements are skipped, so callers can pass an optional element without checking
            // it.
            if (element != null)
            {
                Elements.Add(element);
            }
            // Returns this instance for chained calls.
            return this;
        }
    }
}
