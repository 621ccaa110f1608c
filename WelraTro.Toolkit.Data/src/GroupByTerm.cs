/*
 * One GROUP BY item: either a field name with an optional table, or a free SqlExpression. Each
 * constructor fills one of these forms and leaves the other fields null.
 */
namespace WelraTro.Toolkit.Data
{
    public class GroupByTerm
    {
        private string field;
        private FromTerm table;
        private SqlExpression sqlExpression;

        public GroupByTerm(string fld, FromTerm tbl)
        {
            field = fld;
            table = tbl;
        }

        public GroupByTerm(SqlExpression expression)
        {
            sqlExpression = expression;
        }

        /// <summary>
        /// Groups by the bare field name with no table, so TableAlias returns null.
        /// </summary>
        public GroupByTerm(string field) : this(field, null) { }

        public SqlExpression Expression
        {
            get { return sqlExpression; }
        }

        public string Field
        {
            get { return field; }
        }

        public FromTerm Table
        {
            get { return table; }
        }

        internal string TableAlias
        {
            get
            {
                // Returns null when there is no table, otherwise the table's RefName.
                return table == null ? null : table.RefName;
            }
        }
    }
}
