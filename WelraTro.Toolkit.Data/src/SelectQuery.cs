// Object form of a SELECT statement.
using WelraTro.Toolkit.Data.SqlOM;

namespace WelraTro.Toolkit.Data
{
    /// <summary>
    /// Every clause is a read-only property created along with the query, so callers fill it in
    /// place and never assign a new one.
    /// </summary>
    public class SelectQuery : SelectStatement
    {
        public WithClause WithClause { get; } = new WithClause();
        public bool Distinct { get; set; }
        /// <summary>
        /// -1 means no TOP.
        /// </summary>
        public int Top { get; set; } = -1;
        public SelectColumnCollection Columns { get; } = new SelectColumnCollection();
        public IntoClause IntoClause { get; } = new IntoClause();
        public FromClause FromClause { get; } = new FromClause();
        public string TableSpace { get; set; }
        public WhereClause WherePhrase { get; } = new WhereClause(WhereClauseRelationship.And);
        public WhereClause HavingPhrase { get; } = new WhereClause(WhereClauseRelationship.And);
        public GroupByTermCollection GroupByTerms { get; } = new GroupByTermCollection();
        public bool GroupByWithCube { get; set; }
        public bool GroupByWithRollup { get; set; }
        public OrderByTermCollection OrderByTerms { get; } = new OrderByTermCollection();

        public override void Validate()
        {
            if (Columns.Count == 0) throw new InvalidQueryException("Columns collection is empty.");
            // Joins need a base table to attach to. With no joins, a missing base table passes
            // this check.
            if (FromClause.BaseTable == null && FromClause.Joins.Count > 0) throw new InvalidQueryException("Base table is not set.");
            // WithClause.Validate runs only when the WITH clause has content, so a query that
            // never uses it is not held to its rules.
            if (!WithClause.IsEmpty) WithClause.Validate();
        }
    }
}
