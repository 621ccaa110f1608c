// Terms and nested clauses joined by one relationship (AND or OR).
namespace WelraTro.Toolkit.Data
{
    /// <summary>
    /// Relationship can be changed after construction. Terms and SubClauses are read-only
    /// properties whose collections are filled in place.
    /// </summary>
    public class WhereClause
    {
        public WhereClause(WhereClauseRelationship relationship)
        {
            Relationship = relationship;
        }

        public WhereClauseRelationship Relationship { get; set; }
        public WhereTermCollection Terms { get; } = new WhereTermCollection();
        public WhereClauseCollection SubClauses { get; } = new WhereClauseCollection();

        /// <summary>
        /// The check is recursive: a clause counts as empty when it has no terms and every
        /// sub-clause is itself empty. A clause whose only content is an empty sub-clause is
        /// therefore empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Sub-clauses are checked first, and the loop stops at the first non-empty one.
                foreach (WhereClause c in SubClauses)
                    if (!c.IsEmpty) return false;
                return Terms.Count == 0;
            }
        }
    }

    /// <summary>
    /// As with SqlExpression, one class covers all predicate kinds. Each factory sets Type and only
    /// the fields that kind reads.
    /// </summary>
    public class WhereTerm
    {
        internal WhereTermType Type;
        /// <summary>
        /// Expr1 is the tested expression. Compare uses Expr2 as the right-hand side together with
        /// Op, and Between puts the low bound in Expr2 and the high bound in Expr3.
        /// </summary>
        internal SqlExpression Expr1, Expr2, Expr3;
        internal CompareOperator Op;
        internal SqlExpressionCollection Values;
        /// <summary>
        /// The subquery forms carry SQL text here, not a SelectQuery. Exists and NotExists set no
        /// expression at all.
        /// </summary>
        internal string SubQuery;

        public static WhereTerm CreateCompare(SqlExpression expr1, SqlExpression expr2, CompareOperator op) { return new WhereTerm { Type = WhereTermType.Compare, Expr1 = expr1, Expr2 = expr2, Op = op }; }
        public static WhereTerm CreateBetween(SqlExpression expr, SqlExpression lowBound, SqlExpression highBound) { return new WhereTerm { Type = WhereTermType.Between, Expr1 = expr, Expr2 = lowBound, Expr3 = highBound }; }
        public static WhereTerm CreateIn(SqlExpression expr, SqlExpressionCollection values) { return new WhereTerm { Type = WhereTermType.In, Expr1 = expr, Values = values }; }
        public static WhereTerm CreateNotIn(SqlExpression expr, SqlExpressionCollection values) { return new WhereTerm { Type = WhereTermType.NotIn, Expr1 = expr, Values = values }; }
        public static WhereTerm CreateIn(SqlExpression expr, string subQuery) { return new WhereTerm { Type = WhereTermType.InSubQuery, Expr1 = expr, SubQuery = subQuery }; }
        public static WhereTerm CreateNotIn(SqlExpression expr, string subQuery) { return new WhereTerm { Type = WhereTermType.NotInSubQuery, Expr1 = expr, SubQuery = subQuery }; }
        public static WhereTerm CreateIsNull(SqlExpression expr) { return new WhereTerm { Type = WhereTermType.IsNull, Expr1 = expr }; }
        public static WhereTerm CreateIsNotNull(SqlExpression expr) { return new WhereTerm { Type = WhereTermType.IsNotNull, Expr1 = expr }; }
        public static WhereTerm CreateExists(string subQuery) { return new WhereTerm { Type = WhereTermType.Exists, SubQuery = subQuery }; }
        public static WhereTerm CreateNotExists(string subQuery) { return new WhereTerm { Type = WhereTermType.NotExists, SubQuery = subQuery }; }
    }
}
