using System;

namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeOrderByType class.
    /// </summary>
    public class QueryNodeOrderByType : QueryNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeOrderByType"/> class.
        /// </summary>
        public QueryNodeOrderByType(OrderByType order = OrderByType.None)
        {
            // Defaults to no ordering.
            OrderBy = order;
        }

        /// <summary>
        /// Gets the order by.
        /// </summary>
        public OrderByType OrderBy { get; }

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // This node only carries an order value and is not meant to be visited; visiting it
            // throws.
            throw new NotImplementedException("Accept cannot be called on QueryNodeOrderByType.");
        }
    }
}
