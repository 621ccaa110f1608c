/*
 * Models a SQL CASE expression as an ordered collection of condition/value terms plus an optional
 * ELSE value. Each CaseTerm pairs a WhereClause with the SqlExpression it yields.
 */
namespace WelraTro.Toolkit.Data
{
    public class CaseClause
    {
        readonly CaseTermCollection terms = new CaseTermCollection();
        /// <summary>
        /// Stays null until ElseValue is set.
        /// </summary>
        SqlExpression elseVal;

        public CaseClause()
        { }

        public CaseTermCollection Terms
        {
            get { return terms; }
        }

        public SqlExpression ElseValue
        {
            get { return elseVal; }
            set { elseVal = value; }
        }
    }

    public class CaseTerm
    {
        private WhereClause cond;
        private SqlExpression val;

        public CaseTerm(WhereClause condition, SqlExpression val)
        {
            cond = condition;
            this.val = val;
        }

        /// <summary>
        /// Condition and Value are readable only inside this assembly; a term's parts are fixed
        /// once it is constructed.
        /// </summary>
        internal WhereClause Condition
        {
            get { return cond; }
        }
        internal SqlExpression Value
        {
            get { return val; }
        }
    }

    [System.Serializable()]
    public class CaseTermCollection : SQLOMCollection<CaseTerm>
    {
        public CaseTermCollection()
        { }
    }
}
