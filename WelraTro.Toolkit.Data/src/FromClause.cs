// FROM clause: a base table and the joins that follow it.
namespace WelraTro.Toolkit.Data
{
    /// <summary>
    /// The FROM part of a query model: a base table plus joins, kept in the order Join adds them.
    /// SqlRenderer writes the joins after the base table.
    /// </summary>
    public class FromClause
    {
        internal JoinCollection Joins = new JoinCollection();

        public FromTerm BaseTable { get; set; }

        public void Join(JoinType type, FromTerm leftTable, FromTerm rightTable, params JoinCondition[] conditions)
        {
            Joins.Add(new Join(type, leftTable, rightTable, conditions));
        }
    }

    public class Join
    {
        internal readonly JoinType Type;
        /// <summary>
        /// Kept only to qualify condition fields. Only the right table is written after the join
        /// keyword.
        /// </summary>
        internal readonly FromTerm LeftTable;
        internal readonly FromTerm RightTable;
        internal readonly JoinCondition[] Conditions;

        internal Join(JoinType type, FromTerm leftTable, FromTerm rightTable, JoinCondition[] conditions)
        {
            Type = type;
            LeftTable = leftTable;
            RightTable = rightTable;
            Conditions = conditions;
        }
    }
}
