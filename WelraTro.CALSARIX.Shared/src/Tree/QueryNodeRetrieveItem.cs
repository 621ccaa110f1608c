using System.Diagnostics;

namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The debugger shows the inner expression's Id, or an empty string when it has none.
    /// </summary>
    [DebuggerDisplay("InnerExpression.Id = {DebuggerId}")]
    public class QueryNodeRetrieveItem : QueryNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeRetrieveItem" /> class.
        /// </summary>
        /// <param name="expr">The source.</param>
        public QueryNodeRetrieveItem(QueryNode expr = null)
        {
            // With both other constructors taking defaults, a call with only an expression can be
            // ambiguous; a null label argument needs a typed cast.
            InnerExpression = expr;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeRetrieveItem"/> class.
        /// </summary>
        /// <param name="expr">The source.</param>
        /// <param name="label">The label identifier.</param>
        public QueryNodeRetrieveItem(QueryNode expr = null, QueryNodeIdentifier label = null)
        {
            InnerExpression = expr;
            ColumnLabel = label;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeRetrieveItem"/> class.
        /// </summary>
        /// <param name="expr">The source.</param>
        /// <param name="label">The label.</param>
        public QueryNodeRetrieveItem(QueryNode expr = null, string label = null)
        {
            InnerExpression = expr;
            if (label != null)
            {
                // A null string label leaves ColumnLabel null instead of wrapping it.
                ColumnLabel = new QueryNodeIdentifier(label);
            }
        }

        /// <summary>
        /// Gets the label.
        /// </summary>
        public QueryNodeIdentifier ColumnLabel { get; set; }
        private OrderByType _orderBy;
        /// <summary>
        /// Gets the order by.
        /// </summary>
        public OrderByType OrderBy
        {
            // An order set explicitly on the item wins; otherwise it falls back to the
            // aggregation's order.
            get
            {
                if (_orderBy != OrderByType.None)
                {
                    return _orderBy;
                }
                // A non-aggregation inner expression has no order of its own and gives None.
                return (this.InnerExpression as QueryNodeAggregation)?.OrderBy ?? OrderByType.None;
            }
            // The setter is private, so order can only change through SetOrder.
            private set => _orderBy = value;
        }

        /// <summary>
        /// Gets or sets the column order.
        /// </summary>
        public int ColumnOrder { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance has group by.
        /// </summary>
        public bool HasGroupBy => this.InnerExpression is QueryNodeAggregation aggr && aggr.Aggregation == AggregationType.Group;

        /// <summary>
        /// Gets a value indicating whether this instance has a case column.
        /// </summary>
        public bool HasCaseColumn => (this.InnerExpression is QueryNodeAggregation aggr && aggr.InnerExpression is QueryNodeCaseExpression) || this.InnerExpression is QueryNodeCaseExpression;
        
        /// <summary>
        /// Gets a value indicating whether the aggregation uses all values.
        /// </summary>
        public bool AllValues => this.InnerExpression is QueryNodeAggregation aggr && aggr.AllValues;

        /// <summary>
        /// Gets a value indicating whether this instance has order.
        /// </summary>
        public bool HasOrder => OrderBy != OrderByType.None;

        /// <summary>
        /// Gets or sets the inner expression.
        /// </summary>
        public QueryNode InnerExpression { get; set; }

        /// <summary>
        /// Gets the label.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        public string Label => ColumnLabel?.Value;

        /// <inheritdoc />
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Dispatches to the visitor's retrieve item handler.
            return visitor.VisitRetrieveItem(this);
        }

        /// <summary>
        /// Sets the column label.
        /// </summary>
        /// <param name="label">The source.</param>
        public QueryNodeRetrieveItem SetColumnLabel(QueryNode label)
        {
            // Direct cast: passing a node that is not an identifier throws InvalidCastException;
            // null is accepted.
            ColumnLabel = (QueryNodeIdentifier)label;
            return this;
        }

        /// <summary>
        /// Sets the expression.
        /// </summary>
        /// <param name="expression">The expression.</param>
        public QueryNodeRetrieveItem SetExpression(QueryNode expression)
        {
            InnerExpression = expression;
            return this;
        }

        /// <summary>
        /// Sets the order.
        /// </summary>
        /// <param name="order">The order.</param>
        public QueryNodeRetrieveItem SetOrder(OrderByType order)
        {
            // Setting None here clears the explicit order so the aggregation's order applies
            // again.
            OrderBy = order;
            return this;
        }

        /// <summary>
        /// Nodes that do not expose an id show an empty string.
        /// </summary>
        public string DebuggerId => (InnerExpression as IIdNode)?.Id ?? string.Empty;
    }
}
