/*
 * Describes a join condition either as a pair of field names or as a pair of SqlExpressions. The
 * form not used by the constructor stays null. AllowNull is a free settable flag. JoinCollection
 * is an internal collection of Join objects with a copy constructor.
 */
namespace WelraTro.Toolkit.Data
{
    public class JoinCondition
    {
        public SqlExpression LeftExpression { get; }
        public SqlExpression RightExpression { get; }
        /// <summary>
        /// One name is used for both sides, so the left and right fields are equal.
        /// </summary>
        public JoinCondition(string field) : this(field, field) { }
        public JoinCondition(string leftField, string rightField)
        {
            LeftField = leftField;
            RightField = rightField;
        }

        public JoinCondition(SqlExpression leftExpression, SqlExpression rightExpression)
        {
            LeftExpression = leftExpression;
            RightExpression = rightExpression;
        }

        public string LeftField { get; }

        public string RightField { get; }

        public bool AllowNull { get; set; }

    }

    [System.Serializable()]
    internal class JoinCollection : SQLOMCollection<Join>
    {
        internal JoinCollection() { }
        /// <summary>
        /// Copies the items of coll; AddRange skips a null coll, giving an empty collection.
        /// </summary>
        internal JoinCollection(JoinCollection coll)
        {
            AddRange(coll);
        }
    }
}
