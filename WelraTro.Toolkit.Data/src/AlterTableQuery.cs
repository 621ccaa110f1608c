/*
 * Holds the settings for an ALTER TABLE statement: the target table name, the operation, an
 * optional new table name, and the columns and constraint the operation works on. The column
 * collection and the constraint are created with the object and have no setters, so callers fill
 * them in place. Validate checks only that the table name was set.
 */
namespace WelraTro.Toolkit.Data
{
    public class AlterTableQuery : QueryStatement
    {
        private AlterTableOperation m_operation;
        private string m_tableName;
        /// <summary>
        /// Created with the object and never replaced, so Columns and Constraint are never null
        /// even after the parameterless constructor.
        /// </summary>
        private TableColumnCollection m_columns = new TableColumnCollection();
        private TableConstraint m_constraint = new TableConstraint();

        public AlterTableQuery()
        {
        }

        public AlterTableQuery(string tableName, AlterTableOperation operation)
        {
            this.m_tableName = tableName;
            this.m_operation = operation;
        }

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
        /// Not checked by Validate; it stays null unless a caller sets it.
        /// </summary>
        public string NewTableName { get; set; }

        public TableColumnCollection Columns
        {
            get
            {
                return this.m_columns;
            }
        }

        public TableConstraint Constraint
        {
            get
            {
                return this.m_constraint;
            }
        }

        public AlterTableOperation Operation
        {
            get
            {
                return this.m_operation;
            }
            set
            {
                this.m_operation = value;
            }
        }

        public override void Validate()
        {
            // Only null throws here; an empty string passes this check.
            if (this.m_tableName == null)
            {
                throw new InvalidQueryException("TableName is empty.");
            }
        }
    }
}
