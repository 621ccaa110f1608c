/*
 * Value type naming a database, schema, table and column reached from a MetaBase object.
 */
namespace WelraTro.Framework.Meta
{
    public struct MetaBaseSchemaTableColumn
    {
        public MetaBase MetaBase;
        public string Database;
        public string Schema;
        public string Table;
        public string Column;

        public MetaBaseSchemaTableColumn(MetaBase mb, string db, string s, string t, string c)
        {
            this.MetaBase = mb;
            this.Database = db;
            // An empty schema defaults to the model's DefaultSchema.
            this.Schema = string.IsNullOrEmpty(s) ? mb.Model.DefaultSchema : s;
            this.Table = t;
            // A * column is stored as an empty string.
            this.Column = c == "*" ? string.Empty : c;
        }
    }
}
