namespace WelraTro.Toolkit.Data
{
    /// <summary>
    /// Base for all statements; Validate accepts anything unless a subclass throws
    /// InvalidQueryException.
    /// </summary>
    public abstract class QueryStatement
    {
        protected QueryStatement()
        {
        }

        /// <summary>
        /// Validates the query.
        /// </summary>
        public virtual void Validate()
        { }
    }
}
