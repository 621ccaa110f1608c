namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodePredicateExpression class.
    /// </summary>
    public abstract class QueryNodePredicateExpression : QueryNode
    {
        #region Initialization

        /// <inheritdoc/>
        protected QueryNodePredicateExpression() { }

        #endregion Initialization
    }
}
