/*
 * Describes a DELETE statement as a target table and a WHERE clause. The table comes either from a
 * parsed qualified name or from the Table setter. Also declares InvalidQueryException, which the
 * Validate methods of these query classes throw.
 */
namespace WelraTro.Toolkit.Data
{
    public class DeleteQuery : QueryStatement
    {
        private FromTerm _table;

        public DeleteQuery()
        {
        }

        public DeleteQuery(string qualifiedTableName)
        {
            // The qualified table name is turned into a FromTerm by FromTerm.Parse.
            _table = FromTerm.Parse(qualifiedTableName);
        }

        /// <summary>
        /// Built with WhereClauseRelationship.And and never replaced, because the property has no
        /// setter.
        /// </summary>
        private WhereClause whereClause = new WhereClause(WhereClauseRelationship.And);

        public WhereClause WhereClause
        {
            get
            {
                return whereClause;
            }
        }

        public FromTerm Table
        {
            get
            {
                return _table;
            }
            set
            {
                _table = value;
            }
        }

        public override void Validate()
        {
            // Only the table is required; an empty WHERE clause passes.
            if (_table == null)
            {
                throw new InvalidQueryException("Table is not set.");
            }
        }

    }

    /// <summary>	
    /// This exception is thrown when the query has invalid setting.	
    /// </summary>	
    public class InvalidQueryException : System.ApplicationException
    {
        /// <summary>	
        /// Create an instance of InvalidQueryException class.	
        /// </summary>	
        public InvalidQueryException(string text) : base(text)
        { }
    }
}
