/*
 * Describes a CREATE TABLE statement as a table name, a column collection and a table constraint.
 * The collection and the constraint exist from construction and have no setters, so callers add to
 * them rather than assign them. Validate requires only the table name.
 */
namespace WelraTro.Toolkit.Data
{
    public class CreateTableQuery : QueryStatement
    {
        private string m_tableName;
        /// <summary>
        /// Initialised here, so both the default and the named constructor give a non-null column
        /// collection and constraint.
        /// </summary>
        private TableColumnCollection m_columns = new TableColumnCollection();
        private TableConstraint m_constraint = new TableConstraint();

        public CreateTableQuery()
        {
        }

        public CreateTableQuery(string tableName)
        {
            this.m_tableName = tableName;
        }

        /// <summary>
        /// Table name to create.
        /// </summary>
        public string TableName
        {
            get
            {
                return this.m_tableName;
            }
            set
            {
                this.m_tableName = value;
            }
        }

        /// <summary>
        /// Column collection to create.
        /// </summary>
        public TableColumnCollection Columns
        {
            get
            {
                return this.m_columns;
            }
        }

        /// <summary>
        ///  table constraint for a primary key, foregin key, etc.
        /// </summary>
        public TableConstraint Constraint
        {
            get
            {
                return this.m_constraint;
            }
        }

        /// <summary>
        /// validate
        /// </summary>
        public override void Validate()
        {
            // Only a null name is rejected; an empty string, or a table with no columns, passes.
            if (this.m_tableName == null)
            {
                throw new InvalidQueryException("TableName is empty.");
            }
        }
    }
}
