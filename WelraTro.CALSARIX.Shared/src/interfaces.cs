/*
 * Contracts linking parsing, tree traversal and execution. A parser turns script text into an
 * IQueryTree, optionally helped by an attribute-node builder and a default dimension. Each node
 * passes itself to its matching IQueryVisitor method through Accept, and since every visit returns
 * a QueryNode, a visitor can hand back a replacement node. Executors run a MetaQuery and expose
 * results through a reader that adds async reads and column and attribute metadata to IDataReader.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using WelraTro.Framework.Meta;
using WelraTro.CALSARIX.Shared.Tree;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Data;

namespace WelraTro.CALSARIX.Shared
{
    /// <summary>
    /// Adds task-returning reads to IDataReader. Each member comes in a form with and a form
    /// without a CancellationToken, mirroring the async members of DbDataReader.
    /// </summary>
    public interface IAsyncDataReader : IDataReader
    {
        Task<bool> ReadAsync();
        Task<bool> ReadAsync(CancellationToken cancellationToken);
        Task<T> GetFieldValueAsync<T>(int ordinal);
        Task<T> GetFieldValueAsync<T>(int ordinal, CancellationToken cancellationToken);
        Task<bool> IsDBNullAsync(int ordinal);
        Task<bool> IsDBNullAsync(int ordinal, CancellationToken cancellationToken);
    }

    /// <summary>
    /// Adds metadata to the async reader: column info and dimension attribute lists, each held in a
    /// dictionary with string keys.
    /// </summary>
    public interface ICalsarixDataReader : IAsyncDataReader
    {
        IDictionary<string, QueryColumnInfo> ColumnInfoList { get; }

        IDictionary<string, IEnumerable<DimensionAttribute>> MetaAttributes { get; }
    }

    public interface IMetaQueryExecutor
    {
        /// <summary>
        /// In the synchronous form, processData receives the reader and its return value becomes
        /// the result. The token is nullable and defaults to null.
        /// </summary>
        T ExecuteReader<T>(MetaQuery query, Func<ICalsarixDataReader, T> processData, CancellationToken? cancellationToken = default(CancellationToken?));

        /// <summary>
        /// In the async form, the callback takes the reader and a CancellationToken and returns a
        /// Task, so the processing itself can be awaited. Unlike the synchronous forms, the token
        /// here is required.
        /// </summary>
        Task<T> ExecuteReaderAsync<T>(MetaQuery query, Func<ICalsarixDataReader, CancellationToken, Task<T>> processData, CancellationToken cancellationToken);

        /// <summary>
        /// Returns the reader directly instead of passing it to a callback. The replacer defaults
        /// to null and suppressOptimization defaults to false.
        /// </summary>
        ICalsarixDataReader ExecuteReader(MetaQuery query, CancellationToken? cancellationToken = default(CancellationToken?),
            IStringReplacer replacer = null, bool suppressOptimization = false);
    }

    public interface INodeAttributeBuilder
    {
        /// <summary>
        /// Builds a QueryNodeAttribute from a dimension attribute, optionally with a function
        /// definition and a link chain. A parser can receive a builder through GetQueryTree.
        /// </summary>
        QueryNodeAttribute GetAttributeNode(QueryNodeDimensionAttribute dimensionAttribute,
            QueryNodeFunctionDefinitionName functionDefinition = null, QueryNodeLinkChain linkChain = null);
    }

    public interface IParser
    {
        /// <summary>
        /// Only the script is required, and the builder and the default dimension both default to
        /// null.
        /// </summary>
        IQueryTree GetQueryTree(string script, INodeAttributeBuilder attributeNodeBuilder = null, string defaultDimension = null);
    }

    public interface IQueryExecutor
    {
        /// <summary>
        /// Exposes a read-only retrieve-query node.
        /// </summary>
        QueryNodeRetrieveQuery RetrieveQuery { get; }
    }

    public interface IQueryTree
    {
        /// <summary>
        /// Root is settable, while TreeType is computed from Root in QueryTree.
        /// </summary>
        QueryNodeScript Root { get; set; }
        Tree.TreeType TreeType { get; }
    }

    /// <summary>
    /// Has one method per node type. Each Accept shown calls its matching method with itself and
    /// returns whatever QueryNode the visitor gives back.
    /// </summary>
    public interface IQueryVisitor
    {
        /// <summary>
        /// A general entry point that takes any QueryNode, alongside the typed methods that Accept
        /// implementations call.
        /// </summary>
        QueryNode Visit(QueryNode item);
        QueryNode VisitAggregation(QueryNodeAggregation item);
        QueryNode VisitAndOrExpression(QueryNodeAndOrExpression item);
        QueryNode VisitAttribute(QueryNodeAttribute item);
        QueryNode VisitAttributeCollection(QueryNodeAttributeCollection item);
        QueryNode VisitBetweenExpression(QueryNodeBetweenExpression item);
        QueryNode VisitBinaryExpression(QueryNodeBinaryExpression item);
        QueryNode VisitCaseExpression(QueryNodeCaseExpression item);
        QueryNode VisitCompareExpression(QueryNodeCompareExpression item);
        QueryNode VisitConfigurationCollection(QueryNodeConfigurationCollection item);
        QueryNode VisitConsolidation(QueryNodeConsolidation item);
        QueryNode VisitDeclare(QueryNodeDeclare item);
        QueryNode VisitDeclareList(QueryNodeDeclareList item);
        QueryNode VisitDimensionAttribute(QueryNodeDimensionAttribute item);
        QueryNode VisitExpressionIdentifier(QueryNodeExpressionIdentifier item);
        QueryNode VisitFactsetGroup(QueryNodeFactsetGroup item);
        QueryNode VisitFactsetGroupCollection(QueryNodeFactsetGroupCollection item);
        QueryNode VisitFactsetGroupItem(QueryNodeFactsetGroupItem item);
        QueryNode VisitFactsetGroupItemCollection(QueryNodeFactsetGroupItemCollection item);
        QueryNode VisitFunctionCallExpression(QueryNodeFunctionCallExpression item);
        QueryNode VisitFunctionDefinitionName(QueryNodeFunctionDefinitionName item);
        QueryNode VisitFunctionDefinitionNameCollection(QueryNodeFunctionDefinitionNameCollection item);
        QueryNode VisitIdentifier(QueryNodeIdentifier queryNodeIdentifier);
        QueryNode VisitIdentifierList(QueryNodeIdentifierList item);
        QueryNode VisitIndex(QueryNodeIndex item);
        QueryNode VisitInRangeExpression(QueryNodeInRangeExpression item);
        QueryNode VisitIntegerConstant(QueryNodeIntegerConstant item);
        QueryNode VisitBooleanConstant(QueryNodeBooleanConstant item);
        QueryNode VisitIsNullExpression(QueryNodeIsNullExpression item);
        QueryNode VisitIsTrueExpression(QueryNodeIsTrueExpression item);
        QueryNode VisitKpiBinaryExpression(QueryNodeKpiBinaryExpression item);
        QueryNode VisitKpiDefinition(QueryNodeKpiDefinition item);
        QueryNode VisitKpiIdentifier(QueryNodeKpiIdentifier item);
        QueryNode VisitKpiItem(QueryNodeKpiItem item);
        QueryNode VisitKpiTerm(QueryNodeKpiTerm item);
        QueryNode VisitKpiUnaryExpression(QueryNodeKpiUnaryExpression item);
        QueryNode VisitLevel(QueryNodeLevel item);
        QueryNode VisitLink(QueryNodeLink item);
        QueryNode VisitLinkChain(QueryNodeLinkChain item);
        QueryNode VisitLinkCollection(QueryNodeLinkCollection item);
        QueryNode VisitLinkQualified(QueryNodeLinkQualified item);
        QueryNode VisitNotExpression(QueryNodeNotExpression item);
        QueryNode VisitNull(QueryNodeNull item);
        QueryNode VisitObjectQualified(QueryNodeObjectQualified item);
        QueryNode VisitPages(QueryNodePages item);
        QueryNode VisitPartition(QueryNodePartition item);
        QueryNode VisitPartitionCollection(QueryNodePartitionCollection item);
        QueryNode VisitRangeElementExpression(QueryNodeRangeElement item);
        QueryNode VisitRangeExpression(QueryNodeRangeExpression item);
        QueryNode VisitRealConstant(QueryNodeRealConstant item);
        QueryNode VisitRetrieveItem(QueryNodeRetrieveItem item);
        QueryNode VisitRetrieveList(QueryNodeRetrieveList item);
        QueryNode VisitRetrieveQuery(QueryNodeRetrieveQuery item);
        QueryNode VisitScript(QueryNodeScript item);
        QueryNode VisitSpec(QueryNodeSpec item);
        QueryNode VisitStatementCreate(QueryNodeStatementCreate item);
        QueryNode VisitStatementDeclare(QueryNodeStatementDeclare item);
        QueryNode VisitStatementDefine(QueryNodeStatementDefine item);
        QueryNode VisitStatementDelete(QueryNodeStatementDelete item);
        QueryNode VisitStatementList(QueryNodeStatementList item);
        QueryNode VisitStatementLoad(QueryNodeStatementLoad item);
        QueryNode VisitStatementRetrieve(QueryNodeStatementRetrieve item);
        QueryNode VisitStatementRange(QueryNodeStatementRange item);
        QueryNode VisitStringCompare(QueryNodeStringCompareExpression item);
        QueryNode VisitStringConstant(QueryNodeStringConstant item);
        /// <summary>
        /// These six are the targets of the Accept methods of the tree expression, tree identifier,
        /// tree item, tree item node, unary and when-then nodes.
        /// </summary>
        QueryNode VisitTreeExpression(QueryNodeTreeExpression item);
        QueryNode VisitTreeIdentifier(QueryNodeTreeIdentifier item);
        QueryNode VisitTreeItem(QueryNodeTreeItem item);
        QueryNode VisitTreeItemNode(QueryNodeTreeItemNode item);
        QueryNode VisitUnaryExpression(QueryNodeUnaryExpression item);
        QueryNode VisitWhenThenExpression(QueryNodeWhenThenExpression item);
        QueryNode VisitNotNull(QueryNodeNotNull queryNodeNotNull);
        QueryNode VisitReplaceableConstant(QueryNodeReplaceableConstant queryNodeReplaceableConstant);
        QueryNode VisitParameterCollection(QueryNodeParameterCollection item);
        QueryNode VisitParameter(QueryNodeParameter item);
    }
}
