using System.Collections.Generic;
using System.Linq;

namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodePartition class.
    /// </summary>
    public class QueryNodePartition : QueryNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodePartition"/> class.
        /// </summary>
        /// <param name="queryId">The query id.</param>
        /// <param name="partitionId">The partition id.</param>
        public QueryNodePartition(int queryId, int partitionId)
        {
            // Query and partition ids are fixed for the life of the partition.
            QueryId = queryId;
            PartitionId = partitionId;
            // The retrieve list and factset groups start null and are filled later by whoever
            // builds the partition.
            RetrieveList = null;
            FactsetGroups = null;
        }

        /// <summary>
        /// Must be set before Dimensions is read, since Dimensions enumerates it without a null
        /// check.
        /// </summary>
        public QueryNodeAttributeCollection AttributeNodes { get; set; }

        /// <summary>
        /// Gets or sets the condition expression.
        /// </summary>
        public QueryNodePredicateExpression ConditionPart { get; set; }

        /// <summary>
        /// Gets or sets a list of QueryNodeParameter
        /// </summary>
        public QueryNodeParameterCollection Parameters { get; set; }

        /// <summary>
        /// Gets a value containing all the dimensions found in this Partition.
        /// </summary>
        public string[] Dimensions => AttributeNodes.Select(attr => attr.DimensionAttribute.Dimension.Value).Distinct().ToArray();

        /// <summary>
        /// Gets a value indicating whether this partition has been instructed to Distinct the results after it has produced a result set.
        /// </summary>
        public bool Distinct => SelectSpec != null && SelectSpec.Distinct;

        /// <summary>
        /// Gets a collection of dimension attributes created based on the AttributeNodes that are part of the partition select query.
        /// </summary>
        public QueryNodeFactsetGroupCollection FactsetGroups { get; set; }

        /// <summary>
        /// Gets or sets the filter expression.
        /// </summary>
        public QueryNodePredicateExpression FilterPart { get; set; }

        /// <summary>
        /// Gets a collection of all function definitions found within the combined query nodes.
        /// </summary>
        public QueryNodeFunctionDefinitionNameCollection FunctionDefinitionNodes { get; set; }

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
        /// Gets the partition identifier.
        /// </summary>
        public int PartitionId { get; }
        /// <summary>
        /// Gets the query identifier.
        /// </summary>
        public int QueryId { get; }
        /// <summary>
        /// Gets the collection of data items to display.
        /// </summary>
        public QueryNodeRetrieveList RetrieveList { get; set; }

        /// <summary>
        /// Gets the resulting Select Query final tree structure.
        /// </summary>
        public QueryNodeSpec SelectSpec { get; set; }

        /// <summary>
        /// Gets or sets the tree item nodes.
        /// </summary>
        public IEnumerable<QueryNodeTreeItemNode> TreeItemNodes { get; set; }

        #region IQueryNode

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Dispatches to the visitor's partition handler.
            return visitor.VisitPartition(this);
        }

        #endregion IQueryNode
    }
}
