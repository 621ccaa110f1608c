namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// A collection of partition query nodes.
    /// </summary>
    public class QueryNodePartitionCollection : QueryNodeCollection<QueryNodePartition>
    {
        #region IQueryNode

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Dispatches to the visitor's partition collection handler.
            return visitor.VisitPartitionCollection(this);
        }

        #endregion IQueryNode

        /// <inheritdoc/>
        public QueryNodePartitionCollection() : base() { }
    }
}
