namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeRetrieveList class.
    ///
    /// This phrase defines a list of data items.
    /// </summary>
    public class QueryNodeRetrieveList : QueryNodeCollection<QueryNodeRetrieveItem>
    {
        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Dispatches to the visitor's retrieve list handler.
            return visitor.VisitRetrieveList(this);
        }

        /// <summary>
        /// Adds the item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        public QueryNodeRetrieveList AddItem(QueryNodeRetrieveItem item)
        {
            // Returns this list so items can be added in a chain.
            Add(item);
            return this;
        }

        /// <inheritdoc/>
        public QueryNodeRetrieveList() : base() { }
    }
}
