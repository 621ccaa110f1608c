// A table or derived table in a FROM clause.
namespace WelraTro.Toolkit.Data
{
    /// <summary>
    /// One FROM source: a named table, a SQL text subquery or a SelectQuery object, told apart by
    /// Type and made through the static factories. Renderers write the source and its alias, and
    /// field references use RefName.
    /// </summary>
    public class FromTerm
    {
        internal FromTermType Type;
        internal string Name;
        internal string Namespace;
        internal string Alias;
        internal SelectQuery Query;

        /// <summary>
        /// "db.dbo.Orders" gives the name Orders in namespace "db.dbo".
        /// </summary>
        public static FromTerm Parse(string qualifiedName, string alias = null)
        {
            // With no dot, the whole name is the table and Namespace stays null. A null name gives
            // a null Name.
            var i = qualifiedName == null ? -1 : qualifiedName.LastIndexOf('.');
            return new FromTerm { Type = FromTermType.Table, Name = i < 0 ? qualifiedName : qualifiedName.Substring(i + 1), Namespace = i < 0 ? null : qualifiedName.Substring(0, i), Alias = alias };
        }

        public static FromTerm SubQuery(string sql, string alias) { return new FromTerm { Type = FromTermType.SubQuery, Name = sql, Alias = alias }; }
        public static FromTerm SubQuery(SelectQuery query, string alias) { return new FromTerm { Type = FromTermType.SubQueryObj, Query = query, Alias = alias }; }

        public string RefName
        {
            get { return Alias ?? Name; }
        }
    }
}
