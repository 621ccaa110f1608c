namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeStatement class.
    /// </summary>
    public abstract class QueryNodeStatement : QueryNode
    {
        /// <inheritdoc/>
        protected QueryNodeStatement() { }
    }
}
