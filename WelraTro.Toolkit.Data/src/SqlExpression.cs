// Node of a SQL expression tree; one factory per kind the renderer writes.
namespace WelraTro.Toolkit.Data
{
    /// <summary>
    /// One class serves every node kind. Each factory sets Type plus only the fields that kind uses
    /// and leaves the rest null or default, so code that reads a node must switch on Type before it
    /// touches the other fields.
    /// </summary>
    public class SqlExpression
    {
        internal SqlExpressionType Type;
        /// <summary>
        /// Depending on Type, this holds the field name, the parameter name, raw SQL, subquery text
        /// or the function name.
        /// </summary>
        internal string Value;
        internal FromTerm Table;
        internal SqlConstant ConstantValue;
        internal SqlAggregationFunction AggFunction;
        internal ArithmeticOperator Operator;
        internal SelectQuery Query;
        internal CaseClause CaseClause;
        internal SqlExpression[] Args;

        /// <summary>
        /// Unary and binary kinds keep their operands here in argument order. Aggregation uses only
        /// SubExpr1, while IfNull, NullIf and BinaryOp fill both.
        /// </summary>
        public SqlExpression SubExpr1 { get; private set; }
        public SqlExpression SubExpr2 { get; private set; }

        /// <summary>
        /// When no table is given, the field is left unqualified.
        /// </summary>
        public static SqlExpression Field(string name, FromTerm table = null) { return new SqlExpression { Type = SqlExpressionType.Field, Value = name, Table = table }; }
        public static SqlExpression Constant(SqlConstant value) { return new SqlExpression { Type = SqlExpressionType.Constant, ConstantValue = value }; }
        public static SqlExpression Parameter(string name) { return new SqlExpression { Type = SqlExpressionType.Parameter, Value = name }; }
        public static SqlExpression Raw(string sql) { return new SqlExpression { Type = SqlExpressionType.Raw, Value = sql }; }
        public static SqlExpression Null() { return new SqlExpression { Type = SqlExpressionType.Null }; }
        /// <summary>
        /// There are two subquery forms. This one carries ready SQL text and the next carries a
        /// SelectQuery object. Each gets its own Type value so readers can tell them apart.
        /// </summary>
        public static SqlExpression SubQuery(string sql) { return new SqlExpression { Type = SqlExpressionType.SubQueryText, Value = sql }; }
        public static SqlExpression SubQuery(SelectQuery query) { return new SqlExpression { Type = SqlExpressionType.SubQueryObject, Query = query }; }
        public static SqlExpression Case(CaseClause clause) { return new SqlExpression { Type = SqlExpressionType.Case, CaseClause = clause }; }
        public static SqlExpression Aggregation(SqlAggregationFunction function, SqlExpression expr) { return new SqlExpression { Type = SqlExpressionType.Aggregation, AggFunction = function, SubExpr1 = expr }; }
        public static SqlExpression IfNull(SqlExpression test, SqlExpression value) { return new SqlExpression { Type = SqlExpressionType.IfNull, SubExpr1 = test, SubExpr2 = value }; }
        public static SqlExpression NullIf(SqlExpression expr1, SqlExpression expr2) { return new SqlExpression { Type = SqlExpressionType.NullIf, SubExpr1 = expr1, SubExpr2 = expr2 }; }
        public static SqlExpression Arithmetic(ArithmeticOperator op, SqlExpression expr1, SqlExpression expr2) { return new SqlExpression { Type = SqlExpressionType.BinaryOp, Operator = op, SubExpr1 = expr1, SubExpr2 = expr2 }; }
        /// <summary>
        /// Args keeps the params array as received. A call with no arguments gives an empty array,
        /// not null.
        /// </summary>
        public static SqlExpression Function(string name, params SqlExpression[] args) { return new SqlExpression { Type = SqlExpressionType.FunctionCall, Value = name, Args = args }; }
    }
}
