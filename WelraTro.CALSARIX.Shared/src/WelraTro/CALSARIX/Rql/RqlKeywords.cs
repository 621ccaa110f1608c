/*
 * Holds the fixed RQL tokens (keywords, operators and punctuation) as string constants, so the
 * generator builds its output from one shared spelling of each. Changing a value here changes
 * every place that writes that token.
 */
namespace WelraTro.CALSARIX.Rql
{
    /// <summary>
    /// Internal, so these tokens are reachable only inside this assembly; being const, their values
    /// are built into each use site when compiled.
    /// </summary>
    internal class RqlKeywords
    {
        /// <summary>
        /// Written after ", " when an aggregation covers all values.
        /// </summary>
        internal const string All = "ALL";
        internal const string Amp = "&";
        internal const string And = "AND";
        internal const string Asc = "ASC";
        internal const string Ascending = "ASCENDING";
        internal const string Avg = "AVG";
        internal const string Begins = "BEGINS";
        internal const string Between = "BETWEEN";
        internal const string Case = "CASE";
        internal const string Colon = ":";
        internal const string Comma = ",";
        internal const string Condition = "CONDITION";
        internal const string Consolidation = "CONSOLIDATION";
        internal const string Contains = "CONTAINS";
        internal const string Count = "COUNT";
        internal const string Create = "CREATE";
        internal const string Declare = "DECLARE";
        internal const string Define = "DEFINE";
        internal const string Delete = "DELETE";
        internal const string Desc = "DESC";
        internal const string Descending = "DESCENDING";
        internal const string Distinct = "DISTINCT";
        internal const string Div = "/";
        internal const string Dot = ".";
        internal const string Else = "ELSE";
        internal const string End = "END";
        internal const string Ends = "ENDS";
        /// <summary>
        /// Serves both for declare assignments and for the matching result on the partition
        /// attribute line.
        /// </summary>
        internal const string Eq = "=";
        internal const string Exclameq = "!=";
        internal const string Filter = "FILTER";
        internal const string From = "FROM";
        internal const string Group = "GROUP";
        internal const string Gt = ">";
        internal const string Gteq = ">=";
        internal const string In = "IN";
        internal const string Index = "INDEX";
        internal const string Is = "IS";
        internal const string Kpi = "KPI";
        internal const string Like = "LIKE";
        internal const string Load = "LOAD";
        internal const string Lparen = "(";
        internal const string Lt = "<";
        internal const string Lteq = "<=";
        /// <summary>
        /// Written on the partition line when the two unique-attribute lists differ.
        /// </summary>
        internal const string Ltgt = "<>";
        internal const string Max = "MAX";
        internal const string Min = "MIN";
        internal const string Minus = "-";
        /// <summary>
        /// Arrow used between source and target in LINK lines and before each name in link chains.
        /// </summary>
        internal const string Minusgt = "->";
        internal const string Not = "NOT";
        internal const string Null = "NULL";
        internal const string Nullif = "NULLIF";
        internal const string Or = "OR";
        internal const string Order = "ORDER";
        internal const string Pages = "PAGES";
        internal const string Partition = "PARTITION";
        internal const string Pipe = "|";
        internal const string Plus = "+";
        internal const string Retrieve = "RETRIEVE";
        internal const string Rparen = ")";
        internal const string Semi = ";";
        internal const string Set = "SET";
        internal const string Sum = "SUM";
        internal const string Table = "TABLE";
        internal const string Then = "THEN";
        /// <summary>
        /// Stands for every level in a level spec and also follows "=" in the is-true output.
        /// </summary>
        internal const string Times = "*";
        internal const string Top = "TOP";
        internal const string Tree = "TREE";
        internal const string When = "WHEN";
        /// <summary>
        /// Used both as the WITH header before configuration entries and as the second word of
        /// BEGINS WITH and ENDS WITH.
        /// </summary>
        internal const string With = "WITH";
    }
}
