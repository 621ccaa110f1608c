/*
 * Enumerations shared by the query tree and the wider shared namespace, covering aggregation,
 * declared types, leaf data types, levels, ordering, tree node properties and tree shapes, plus
 * IIdNode for nodes with a settable Id.
 */
namespace WelraTro.CALSARIX.Shared.Tree
{
    public enum AggregationType
    {
        None,
        Sum,
        Max,
        Min,
        Avg,
        Count,
        Kpi,
        Tree,
        Group,
        DistinctCount
    }

    public enum DeclareType
    {
        String,
        Int,
        Double,
    }

    public enum FactsetGroupType
    {
        Merged,
        GroupAll
    }

    public interface IIdNode
    {
        string Id { get; set; }
    }

    public enum LeafDataType
    {
        String,
        Integer,
        Real,
        Null,
        NotNull,
        Identifier,
        FunctionDefinitionName,
        ReplacableConstant,
        Boolean
    }

    public enum LevelType
    {
        Unknown,
        All,
        Absolute,
        Plus,
        Minus
    }

    public enum OrderByType
    {
        None,
        Ascending,
        Descending
    }

    /// <summary>
    /// QueryNodeTreeItem falls back to DisplayName when no property name is given.
    /// </summary>
    public enum TreeNodeProperty
    {
        None,
        DisplayName,
        Name,
        /// <summary>
        /// Code is an alias with the same underlying value as Name, so the two compare equal and
        /// parsing either text gives the same value.
        /// </summary>
        Code = Name,
        Description,
        Conditions,
        NameDescription,
        Path,
        Parent,
        Expand,
        ReverseSign
    }

    /// <summary>
    /// QueryTree.TreeType returns each member here except KpiFormula.
    /// </summary>
    public enum TreeType
    {
        Unknown,
        Empty,
        StatementList,
        ArithmeticExpression,
        LogicalExpression,
        KpiFormula,
    }
}

namespace WelraTro.CALSARIX.Shared
{
    public enum KpiFormulaType
    {
        Unknown,
        Expressions,
        Measures,
    }

    public enum LinkType
    {
        InnerJoin,
        LeftOuterJoin,
        RightOuterJoin,
        FullOuterJoin
    }

    public enum StringCompareOperator
    {
        BeginsWith,
        EndsWith,
        Contains,
        Like,
        NotContains
    }
}
