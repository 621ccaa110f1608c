/*
 * Describes an INSERT statement in one of two forms. The first is a parsed table name filled
 * through Terms, with an optional output expression and output parameter. The second is a
 * destination FromTerm filled from a SelectQuery. The output fields and the select query are
 * readonly, so the constructor fixes the form; only the table can be changed later.
 */
namespace WelraTro.Toolkit.Data
{
    public class InsertQuery : QueryStatement
    {
        /// <summary>
        /// Chains to the main constructor with a null table name, which passes through
        /// FromTerm.Parse.
        /// </summary>
        public InsertQuery() : this(null, null, null) { }

        private FromTerm _table;
        /// <summary>
        /// Set only by the first public constructor; they stay null when the insert-from-select
        /// constructor is used.
        /// </summary>
        internal readonly string OutputExpression;
        internal readonly string OutputParameter;
        internal readonly SelectQuery SelectFromQuery;

        private UpdateTermCollection terms = new UpdateTermCollection();

        public InsertQuery(string qualifiedTableName, string outputExpression = null, string outputParameter = null)
        {
            _table = FromTerm.Parse(qualifiedTableName);
            OutputExpression = outputExpression;
            OutputParameter = outputParameter;
        }

        /// <summary>
        /// Leaves OutputExpression and OutputParameter null, and Terms starts empty.
        /// </summary>
        public InsertQuery(FromTerm destTable, SelectQuery selectQuery)
        {
            _table = destTable;
            SelectFromQuery = selectQuery;
        }

        public UpdateTermCollection Terms
        {
            get
            {
                return terms;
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

        // This method checks that all the required items have been 
        // set. If something is wrong, exception is raised.
        public override void Validate()
        {
            if (_table == null)
            {
                throw new InvalidQueryException("Table is not set.");
            }

            // At least one term is required; an empty Terms collection throws here.
            if (terms.Count == 0)
            {
                throw new InvalidQueryException("Terms collection is empty.");
            }
        }
    }
}
