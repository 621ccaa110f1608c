/*
 * One ORDER BY item: a field, an optional table and a direction, all fixed at construction.
 */
namespace WelraTro.Toolkit.Data
{
    public class OrderByTerm
    {
        private string field;
        private FromTerm table;
        private OrderByDirection direction;

        public OrderByTerm(string field, FromTerm table, OrderByDirection dir)
        {
            this.field = field;
            this.table = table;
            direction = dir;
        }

        /// <summary>
        /// No table, so Table and TableAlias are null.
        /// </summary>
        public OrderByTerm(string field, OrderByDirection dir) : this(field, null, dir) { }

        public OrderByDirection Direction
        {
            get { return direction; }
        }

        public string Field
        {
            get { return field; }
        }

        public string TableAlias
        {
            get
            {
                // Null without a table, otherwise the table's RefName.
                return table == null ? null : table.RefName;
            }
        }

        public FromTerm Table
        {
            get { return table; }
        }
    }
}
