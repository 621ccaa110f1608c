using System.Collections.Generic;

namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeRetrieveQuery class.
    /// </summary>
    public class QueryNodeRetrieveQuery : QueryNodeStatement
    {
        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeRetrieveQuery"/> class.
        /// </summary>
        /// <param name="retrieveList">The retrieve list.</param>
        /// <param name="cond">The condition.</param>
        /// <param name="filt">The filter.</param>
        /// <param name="param">The parameters.</param>
        /// <param name="spec">The select specifications.</param>
        /// <param name="id">The query id.</param>
        public QueryNodeRetrieveQuery(QueryNodeRetrieveList retrieveList = null, QueryNodePredicateExpression cond = null,
            QueryNodePredicateExpression filt = null, QueryNodeParameterCollection param = null, QueryNodeSpec spec = null, int id = 0)
        {
            // The retrieve list and select spec always get defaults, so they are never null
            // straight after construction.
            RetrieveList = retrieveList ?? new QueryNodeRetrieveList();
            ConditionPart = cond;
            FilterPart = filt;
            Parameters = param;
            // The default spec is non-distinct with no top, so Top reads as -1.
            SelectSpec = spec ?? new QueryNodeSpec(false, null);
            // Partitions always start empty; callers fill them later.
            Partitions = new QueryNodePartitionCollection();
            QueryId = id;
        }

        #endregion Initialization

        #region Interface
        /// <summary>
        /// Defaults to 0 when no id is passed.
        /// </summary>
        public int QueryId { get; }

        /// <summary>
        /// Gets or sets the retrieve list.
        /// </summary>
        public QueryNodeRetrieveList RetrieveList { get; set; }

        /// <summary>
        /// Gets the filter.
        /// </summary>
        public QueryNodePredicateExpression FilterPart { get; set; }

        /// <summary>
        /// Gets the condition.
        /// </summary>
        public QueryNodePredicateExpression ConditionPart { get; set; }
        /// <summary>
        /// Gets the parameters.
        /// </summary>
        public QueryNodeParameterCollection Parameters { get; set; }

        /// <summary>
        /// Gets or sets the tree item nodes.
        /// </summary>
        public IEnumerable<QueryNodeTreeItemNode> TreeItemNodes { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance has condition expression.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has filter expression; otherwise, <c>false</c>.
        /// </value>
        public bool HasCondition => ConditionPart != null;

        /// <summary>
        /// Gets a value indicating whether this instance has filter expression.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has filter expression; otherwise, <c>false</c>.
        /// </value>
        public bool HasFilter => FilterPart != null;

        /// <summary>
        /// Gets the partition list.
        /// </summary>
        public QueryNodePartitionCollection Partitions { get; set; }

        /// <summary>
        /// Gets or sets the select specifications.
        /// </summary>
        public QueryNodeSpec SelectSpec { get; set; }

        /// <summary>
        /// Gets the top.  Defaults to -1.
        /// </summary>
        public long Top => SelectSpec?.Top?.IntValue ?? -1;

        /// <summary>
        /// Gets a value indicating whether this <see cref="QueryNodeRetrieveQuery"/> is distinct.
        /// </summary>
        /// <value>
        ///   <c>true</c> if distinct; otherwise, <c>false</c>.
        /// </value>
        public bool Distinct => SelectSpec != null && SelectSpec.Distinct;
        #endregion Interface

        #region IQueryNode
        /// <inheritdoc />
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Dispatches to the visitor's retrieve query handler.
            return visitor.VisitRetrieveQuery(this);
        }
        #endregion IQueryNode
    }
}
