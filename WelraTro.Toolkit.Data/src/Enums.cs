using System;
using System.ComponentModel;

namespace WelraTro.Toolkit.Data
{
    public enum AccessDbType
    {
        Text,
        Memo,
        Number,
        DateTime,
        Currency,
        AutoNumber,
        YesNo,
        OleObject,
        Hyperlink,
        Attachment
    }

    /// <summary>
    /// RenderAlterTable handles each of these operations. RenameTable produces sp_rename instead of
    /// ALTER TABLE.
    /// </summary>
    public enum AlterTableOperation
    {
        AddColumn,
        AddConstraint,
        DropColumn,
        DropConstraint,
        RenameTable
    }

    public enum ArithmeticOperator
    {
        Add,
        Sub,
        Mul,
        Div,
        BitwiseAnd,
        BitwiseOr
    }

    public enum CollectorType
    {
        None,
        Count,
        Const,
        Sum,
        Min,
        Max,
        Single,
        First,
        Last,
        Sequence,
        Average
    }

    public enum CompareOperator
    {
        Equal,
        NotEqual,
        Greater,
        Less,
        LessOrEqual,
        GreaterOrEqual,
        BitwiseAnd,
        Like,
    }

    public enum DistinctModifier
    {
        Distinct,
        All,
        Except
    }

    internal enum FromTermType
    {
        Table,
        SubQuery,
        SubQueryObj
    }

#if ENUMS_DUPLICATE
    /// <summary>
    /// Describes a database connection by server, database and credentials. ProviderType selects
    /// the kind of database.
    /// </summary>
    public interface IConnectionInfo : INamedObject
    {
        string Description { get; set; }
        ProviderType ProviderType { get; set; }
        string Server { get; set; }
        string Database { get; set; }
        string User { get; set; }
        string Password { get; set; }
    }
#endif

    public enum JoinType
    {
        Inner,
        LeftOuter,
        RightOuter,
        FullOuter,
        Cross
    }

    public enum OrderByDirection
    {
        Ascending,
        Descending
    }

#if ENUMS_DUPLICATE
    public enum ProviderType
    {
        None,
        MSSQLServer,
        MSSQLCe,
        Oracle,
        MSOlap,
        Access,
        OleDb,
        Odbc,
    }
#endif

    /// <summary>
    /// RenderRowCount uses Count to produce its COUNT(*) column.
    /// </summary>
    public enum SqlAggregationFunction
    {
        None,
        Sum,
        Count,
        Avg,
        Min,
        Max,
        Grouping,
        Distinct
    }

    /// <summary>
    /// Chooses how SqlServerRenderer formats a constant literal. Each of the four values has its
    /// own quoting and casting rule.
    /// </summary>
    public enum SqlDataType
    {
        String,
        Number,
        Date,
        Boolean,
    }

    public enum SqlExpressionType
    {
        Aggregation,
        Field,
        Constant,
        SubQueryText,
        SubQueryObject,
        PseudoField,
        Parameter,
        Raw,
        Expression,
        Case,
        IfNull,
        Null,
        NullIf,
        BinaryOp,
        UnaryOp,
        FunctionCall,
        Assign
    }

    public enum WhereClauseRelationship
    {
        And,
        Or
    }

    internal enum WhereTermType
    {
        Compare,
        Between,
        In,
        NotIn,
        InSubQuery,
        NotInSubQuery,
        IsNull,
        IsNotNull,
        Exists,
        NotExists
    }
}
