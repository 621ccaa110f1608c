namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// An expression tagged with an Id inside a factset group.
    /// </summary>
    public class QueryNodeFactsetGroupItem : QueryNode
    {
        public string Id { get; set; }

        /// <summary>
        /// The set of conditions which apply, which are made
        /// up of AND and OR expression nodes, which contain
        /// attribute lists, other and and OR nodes, and values
        /// </summary>
        public QueryNode InnerExpression { get; set; }
 
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitFactsetGroupItem(this);
        }
    }
}
