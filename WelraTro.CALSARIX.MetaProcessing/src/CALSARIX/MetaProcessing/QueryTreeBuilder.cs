/*
 * Runs a fixed chain of rewrites over every retrieve query in a parsed query tree, then validates
 * each query and builds its partitions. QueryTreeBuilder collects the queries with
 * RetrieveQueryVisitor. For each one it expands KPI items, replaces tree expressions, ANDs the
 * access filters into the condition, moves tree-dimension attributes to a base dimension,
 * substitutes strings, validates, and finally creates partitions and ids. The helper visitors
 * derive from DefaultQueryVisitor, override single node kinds, and mostly change nodes in place.
 * One INodeAttributeBuilder instance is shared by every step that creates attribute nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelraTro.Framework.Meta;
using WelraTro.CALSARIX.MetaProcessing.Validator;
using WelraTro.CALSARIX.MetaProcessing.Visitor;
using WelraTro.CALSARIX.Rql.Parser;
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;
using WelraTro.Reporting;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Collections.Generic;

namespace WelraTro.CALSARIX.MetaProcessing
{
    /// <summary>
    /// Holds the tree and the resolvers for one meta-processing run. Callers must pass a tree
    /// before calling DoMetaProcessing or FindRetrieveQueries, since both read Tree.Root directly.
    /// </summary>
    public class QueryTreeBuilder
    {
        /// <summary>
        /// Shared by the KPI, tree-expression, access-filter, attribute-replacement and partition
        /// steps, so all of them build attribute nodes through the same instance.
        /// </summary>
        private readonly INodeAttributeBuilder _attributeNodeBuilder;
        private readonly ExpressionResolver _expressionResolver;
        private readonly KpiResolver _kpiResolver;
        private readonly IStringReplacer _replacer;
        private readonly MetaModel _runtimeModel;
        /// <summary>
        /// Each inner collection is ANDed together and the collections are ORed; see
        /// ProcessAccessFilters.
        /// </summary>
        private readonly IEnumerable<ExpressionInfoGroupCollection> _accessFilters;
        private readonly CompaniesResolver _getAllowedCompanyCodes;
        public QueryTreeBuilder(MetaModel runtimeModel, CompaniesResolver companiesResolver,
            IEnumerable<ExpressionInfoGroupCollection> accessFilters = null,
            IStringReplacer replacer = null,
            ExpressionResolver expressionResolver = null,
            KpiResolver kpiResolver = null,
            IQueryTree tree = null
)
        {
            // With an existing tree, the builder is seeded with the unique node attributes already
            // found in all of its retrieve queries; otherwise it starts empty.
            if (tree != null)
            {
                Tree = tree;
                var v = new NodeAttributeVisitor(true);
                var nodeAttributes = FindRetrieveQueries().SelectMany(v.GetUniqueNodeAttributes);
                _attributeNodeBuilder = new NodeAttributeBuilder(nodeAttributes);
            }
            else
            {
                _attributeNodeBuilder = new NodeAttributeBuilder();
            }
            _runtimeModel = runtimeModel;
            _getAllowedCompanyCodes = companiesResolver;
            // A null argument becomes an empty array, so ProcessAccessFilters loops zero times and
            // leaves the condition as it is.
            _accessFilters = accessFilters ?? new ExpressionInfoGroupCollection[0]; 
            _replacer = replacer ?? new DefaultReplacer();
            // Both resolvers may stay null; they are handed unchanged to KpiVisitor.
            _expressionResolver = expressionResolver;
            _kpiResolver = kpiResolver;
        }

        /// <summary>
        /// Unlike FindRetrieveQueries, this property checks Tree for null. It collects a fresh list
        /// on every read.
        /// </summary>
        public IEnumerable<QueryNodeRetrieveQuery> RetrieveQueries => Tree == null ? null : new RetrieveQueryVisitor().FindRetrieveQueries(Tree.Root);
        public IQueryTree Tree { get; }

        /// <summary>
        /// The order of steps matters. Access-filter conditions are added before
        /// ReplaceTreeAttributes, so their attributes are redirected too. Strings are replaced
        /// before validation, so the validator sees the final constants. Partitions are built only
        /// after a query has passed validation.
        /// </summary>
        public IQueryTree DoMetaProcessing()
        {
            foreach (var query in FindRetrieveQueries())
            {
                ProcessKpiItems(query);
                ProcessTreeExpressions(query);
                ProcessAccessFilters(query);
                ReplaceTreeAttributes(query);
                ReplaceStrings(query);
                ValidateQuery(query);
                // A new PartitionBuilder is made for each query, and CreatePartitions must run
                // before SetIds.
                var partitionBuilder = new PartitionBuilder(query, _attributeNodeBuilder, _replacer, _runtimeModel);
                partitionBuilder.CreatePartitions(_getAllowedCompanyCodes);
                partitionBuilder.SetIds();
            }

            // The same tree is returned, changed in place.
            return Tree;
        }

        private void ValidateQuery(QueryNodeRetrieveQuery query)
        {
            var validator = new QueryTreeValidator(_runtimeModel);
            validator.Validate(query);
            // A single message is thrown as it is. Several messages are deduplicated by their
            // text, so three messages of which two read the same become an aggregate of two
            // exceptions.
            if (validator.HasErrors)
            {
                if (validator.Messages.Count() == 1)
                    throw new CalsarixValidationException(validator.Messages.Single());
                throw new CalsarixAggregateException(validator.Messages.DistinctBy(m => m.ToString()).Select(m => new CalsarixValidationException(m)));
            }
        }

        /// <summary>
        /// Redirects attributes of tree dimensions to a linked base dimension, but only when the
        /// query uses a tree dimension and its primary partition does not consist only of tree
        /// dimensions.
        /// </summary>
        private void ReplaceTreeAttributes(QueryNodeRetrieveQuery query)
        {
            string[] treeDimNames = new NodeAttributeVisitor(true).GetUniqueDimensionNames(query).Where(dim =>
            {
                var d = _runtimeModel.FindDimension(dim);
                if (d == null)
                    return false;
                // A dimension name missing from the model is never treated as a tree dimension
                // here.
                return d.DimensionType == DimensionType.TreeDimension;
            }).ToArray();
            if (!treeDimNames.Any())
                return;

            // All returns true for an empty set, so the method also stops when the primary
            // partition yields no dimension names. Any name not found in the model makes All false
            // and lets the replacement go ahead.
            if (new PrimaryPartitionNodeAttributeVisitor().GetUniqueDimensionNames(query).All(dim =>
            {
                var d = _runtimeModel.FindDimension(dim);
                if (d == null)
                    return false;
                return d.DimensionType == DimensionType.TreeDimension;
            }))
                return;

            foreach (var treeDimName in treeDimNames)
            {
                var treeDimension = _runtimeModel.FindDimension(treeDimName);
                // The ancestor is the first base dimension among the From and To ends of the
                // reverse links, so when several qualify, the order of ReverseLinks decides.
                var ancestorDimension = treeDimension.ReverseLinks.SelectMany(l => new List<MetaDimension> { l.FromDimension, l.ToDimension })
                    .FirstOrDefault(dim => dim != null && dim.DimensionType == DimensionType.BaseDimension);

                if (ancestorDimension == null)
                    continue;

                var replaceVisitor = new ReplaceAttributeVisitor(treeDimension.Name, ancestorDimension.Name, _attributeNodeBuilder);
                // The retrieve list, condition and filter are rewritten; Parameters are left
                // untouched here.
                query.RetrieveList = (QueryNodeRetrieveList)query.RetrieveList.Accept(replaceVisitor);
                if (query.ConditionPart != null)
                    query.ConditionPart = (QueryNodePredicateExpression)query.ConditionPart.Accept(replaceVisitor);
                if (query.FilterPart != null)
                    query.FilterPart =
                        (QueryNodePredicateExpression)query.FilterPart.Accept(replaceVisitor);

                // For each other link leaving the ancestor, retrieve-list attributes of that
                // link's target dimension get a qualified link (ancestor name, link name)
                // appended. The attributes are collected again on every pass, after the
                // replacement above, and only from the retrieve list.
                foreach (var baseDimensionLink in ancestorDimension.Links.Where(l => l.ToDimension != treeDimension))
                {
                    var nodeAttributes = new NodeAttributeVisitor(true).GetUniqueNodeAttributes(query.RetrieveList)
                        .Where(a => a.DimensionName == baseDimensionLink.ToDimensionName);
                    foreach (var a in nodeAttributes)
                    {
                        // An attribute with no chain gets an empty one, so AddLink always has a
                        // target.
                        if (a.LinkChain == null)
                            a.LinkChain = new QueryNodeLinkChain();

                        a.LinkChain.AddLink(new QueryNodeLinkQualified(new QueryNodeIdentifier(ancestorDimension.Name), new QueryNodeIdentifier(baseDimensionLink.Name)));
                    }
                }
            }
        }

        private void ReplaceStrings(QueryNodeRetrieveQuery query)
        {
            // One visitor is reused for every part of the query. It holds only the replacer, so no
            // state carries over between parts.
            var replacerVisitor = new ReplacerVisitor(_replacer);
            query.RetrieveList = (QueryNodeRetrieveList)query.RetrieveList.Accept(replacerVisitor);
            foreach (var queryNode in query.RetrieveList)
                queryNode.InnerExpression = queryNode.InnerExpression.Accept(replacerVisitor);
            // ReplaceCondition returns null for a null part, so an absent condition or filter
            // stays absent.
            query.ConditionPart = replacerVisitor.ReplaceCondition(query.ConditionPart);
            query.FilterPart = replacerVisitor.ReplaceCondition(query.FilterPart);
            query.Parameters = (QueryNodeParameterCollection)query.Parameters.Accept(replacerVisitor);
        }

        /// <summary>
        /// Each call runs a new traversal and returns a new list.
        /// </summary>
        public IEnumerable<QueryNodeRetrieveQuery> FindRetrieveQueries()
        {
            return new RetrieveQueryVisitor().FindRetrieveQueries(Tree.Root);
        }

        private void ProcessKpiItems(QueryNodeRetrieveQuery query)
        {
            query.Accept(new KpiVisitor(_kpiResolver, _expressionResolver, _attributeNodeBuilder));
        }

        private void ProcessTreeExpressions(QueryNodeRetrieveQuery query)
        {
            new TreeExpressionVisitor().ReplaceTreeExpressions(query, _attributeNodeBuilder);
        }

        /// <summary>
        /// Builds (f1 AND f2) OR (f3) for groups [[f1, f2], [f3]], then ANDs that onto any existing
        /// condition, or uses it as the condition when there is none.
        /// </summary>
        private void ProcessAccessFilters(QueryNodeRetrieveQuery query)
        {
            var accessVisitor = new RqlStatementToQueryNodeVisitor(true, _attributeNodeBuilder);
            QueryNodePredicateExpression accessExpr = null;
            foreach (var list in _accessFilters)
            {
                QueryNodePredicateExpression tempExpr = null;
                foreach (var filter in list)
                {
                    // Each filter's RQL condition statement is converted into query nodes with the
                    // shared attribute builder.
                    var r = (QueryNodePredicateExpression) filter.Filters.GetConditionStatement().Conditions.Accept(accessVisitor);
                    tempExpr = tempExpr == null ? r : new QueryNodeAndOrExpression(tempExpr, r, "AND");
                }

                accessExpr = accessExpr == null ? tempExpr : new QueryNodeAndOrExpression(accessExpr, tempExpr, "OR");
            }

            if (accessExpr != null)
                query.ConditionPart = query.ConditionPart == null ? accessExpr : new QueryNodeAndOrExpression(query.ConditionPart, accessExpr, "AND");
        }
    }

    /// <summary>
    /// Returns null for attributes whose dimension is not in the keep list and the attribute itself
    /// otherwise. The name check uses the default, case-sensitive string equality.
    /// </summary>
    public class RemoveConditionVisitor : DefaultQueryVisitor
    {
        private readonly IEnumerable<string> _keepDimensions;

        public RemoveConditionVisitor(IEnumerable<string> keepDimensions) : base(true, true)
        {
            _keepDimensions = keepDimensions;
        }

        public QueryNodePredicateExpression RemoveInvalidConditions(QueryNodePredicateExpression node)
        {
            return (QueryNodePredicateExpression) node.Accept(this);
        }

        public override QueryNode VisitAttribute(QueryNodeAttribute item)
        {
            string dimName = item.DimensionName;
            if (!_keepDimensions.Contains(dimName))
                return null;
            return item;
        }
    }

    /// <summary>
    /// Rebuilds every attribute of the source dimension as an attribute of the target dimension,
    /// keeping the attribute name and function definition. Attributes of other dimensions are
    /// returned unchanged.
    /// </summary>
    internal class ReplaceAttributeVisitor : DefaultQueryVisitor
    {
        private readonly string _fromDimension;
        private readonly string _toDimension;
        private readonly INodeAttributeBuilder _nodeBuilder;

        public ReplaceAttributeVisitor(string fromDimension, string toDimension, INodeAttributeBuilder nodeBuilder) :base(true, true)
        {
            _fromDimension = fromDimension;
            _toDimension = toDimension;
            _nodeBuilder = nodeBuilder;
        }

        public override QueryNode VisitAttribute(QueryNodeAttribute item)
        {
            if (item.DimensionName == _fromDimension)
                return _nodeBuilder.GetAttributeNode(new QueryNodeDimensionAttribute(_toDimension, item.AttributeName), item.FunctionDefinition);
            return item;
        }
    }

    /// <summary>
    /// String constants are passed through the replacer. Replaceable constants are replaced and
    /// then reparsed as RQL ranges, so one constant can expand into several values.
    /// </summary>
    public class ReplacerVisitor : DefaultQueryVisitor
    {
        private readonly IStringReplacer _replacer;

        public ReplacerVisitor(IStringReplacer replacer) : base(true, true)
        {
            _replacer = replacer;
        }

        public override QueryNode VisitStringConstant(QueryNodeStringConstant queryNodeStringConstant)
        {
            return new QueryNodeStringConstant(_replacer.Replace(queryNodeStringConstant.Value));
        }

        public override QueryNode VisitReplaceableConstant(QueryNodeReplaceableConstant queryNodeReplaceableConstant)
        {
            var val = _replacer.Replace(queryNodeReplaceableConstant.Value);
            var rqlParser = new RqlParser();
            // If the replacer turns the value into text X, the parser reads "RANGE (X)", and the
            // range expression of the first RANGE statement is returned.
            return ((QueryNodeStatementList)rqlParser.GetQueryTree($"RANGE ({val})").Root.InnerExpression).Statements.Cast<QueryNodeStatementRange>().First().RangeExpression;
        }

        public QueryNodePredicateExpression ReplaceCondition(QueryNodePredicateExpression node)
        {
            return node == null ? null : (QueryNodePredicateExpression)node.Accept(this);
        }

        /// <summary>
        /// Requires the reparsed range to hold exactly one element (Single throws otherwise) and
        /// returns that element's first value. This is used wherever an operand must stay scalar.
        /// </summary>
        private QueryNode GetSingleReplacementValue(QueryNodeReplaceableConstant item)
        {
            return ((QueryNodeRangeExpression) item.Accept(this)).Elements.Single().Value1;
        }

        /// <summary>
        /// An element that is a lone replaceable constant is expanded into all elements of its
        /// range. For an element with two bounds, each replaceable bound must resolve to a single
        /// value. Other elements are kept as they are.
        /// </summary>
        public override QueryNode VisitInRangeExpression(QueryNodeInRangeExpression item)
        {
            if (item.Range == null)
                return item;
            foreach (var rangeElement in item.Range.Elements.ToArray()) // put a .ToArray() here to avoid inner collection has been modified exceptions.
            {
                if (rangeElement.Value1 is QueryNodeReplaceableConstant && rangeElement.Value2 == null)
                {
                    var range = (QueryNodeRangeExpression)rangeElement.Value1.Accept(this);
                    item.Range.Elements.Remove(rangeElement);
                    // Expanded elements are appended at the end, so [A, $X, B] with $X giving {x1,
                    // x2} becomes [A, B, x1, x2].
                    item.Range.Elements.AddRange(range.Elements);
                }
                else if(rangeElement.Value2 != null)
                {
                    if(rangeElement.Value1 is QueryNodeReplaceableConstant)
                        rangeElement.Value1 = GetSingleReplacementValue((QueryNodeReplaceableConstant) rangeElement.Value1);
                    if(rangeElement.Value2 is QueryNodeReplaceableConstant)
                        rangeElement.Value2 = GetSingleReplacementValue((QueryNodeReplaceableConstant) rangeElement.Value2);
                }
            }
            return item;
        }

        /// <summary>
        /// Replaceable operands collapse to a single value; all other operands are visited
        /// recursively.
        /// </summary>
        public override QueryNode VisitBinaryExpression(QueryNodeBinaryExpression item)
        {
            if (item.Left is QueryNodeReplaceableConstant)
                item.Left = GetSingleReplacementValue((QueryNodeReplaceableConstant) item.Left);
            else
                item.Left = item.Left.Accept(this);
            if (item.Right is QueryNodeReplaceableConstant)
                item.Right = GetSingleReplacementValue((QueryNodeReplaceableConstant) item.Right);
            else
                item.Right = item.Right.Accept(this);
            return item;
        }

        public override QueryNode VisitUnaryExpression(QueryNodeUnaryExpression item)
        {
            if (item.InnerExpression is QueryNodeReplaceableConstant)
                item.InnerExpression = GetSingleReplacementValue((QueryNodeReplaceableConstant) item.InnerExpression);
            else
                item.InnerExpression = item.InnerExpression.Accept(this);
            return item;
        }

        public override QueryNode VisitAggregation(QueryNodeAggregation item)
        {
            if (item.InnerExpression is QueryNodeReplaceableConstant)
                item.InnerExpression = GetSingleReplacementValue((QueryNodeReplaceableConstant) item.InnerExpression);
            else
                item.InnerExpression = item.InnerExpression.Accept(this);
            return item;
        }

        /// <summary>
        /// Only operands that are replaceable constants themselves are handled; other operands are
        /// not visited further here. The same holds for the string-compare and between overrides
        /// below.
        /// </summary>
        public override QueryNode VisitCompareExpression(QueryNodeCompareExpression item)
        {
            if (item.Left is QueryNodeReplaceableConstant)
                item.Left = GetSingleReplacementValue((QueryNodeReplaceableConstant)item.Left);
            if (item.Right is QueryNodeReplaceableConstant)
                item.Right = GetSingleReplacementValue((QueryNodeReplaceableConstant)item.Right);
            return item;
        }

        public override QueryNode VisitStringCompare(QueryNodeStringCompareExpression item)
        {
            if (item.Left is QueryNodeReplaceableConstant)
                item.Left = GetSingleReplacementValue((QueryNodeReplaceableConstant)item.Left);
            if (item.Right is QueryNodeReplaceableConstant)
                item.Right = (QueryNodeLeaf) GetSingleReplacementValue((QueryNodeReplaceableConstant)item.Right);
            return item;
        }

        public override QueryNode VisitBetweenExpression(QueryNodeBetweenExpression item)
        {
            if (item.InnerExpression is QueryNodeReplaceableConstant)
                item.InnerExpression = GetSingleReplacementValue((QueryNodeReplaceableConstant)item.InnerExpression);
            if (item.Upper is QueryNodeReplaceableConstant)
                item.Upper = GetSingleReplacementValue((QueryNodeReplaceableConstant)item.Upper);
            if (item.Lower is QueryNodeReplaceableConstant)
                item.Lower = GetSingleReplacementValue((QueryNodeReplaceableConstant)item.Lower);
            return item;
        }

        /// <summary>
        /// Both branches use "as QueryNodeLeaf", so a result that is not a leaf is stored as null
        /// instead of throwing.
        /// </summary>
        public override QueryNode VisitParameter(QueryNodeParameter item)
        {
            var rplVal = item.ParameterValue as QueryNodeReplaceableConstant;
            if (rplVal != null)
                item.ParameterValue = GetSingleReplacementValue(rplVal) as QueryNodeLeaf;
            else
                item.ParameterValue = item.ParameterValue.Accept(this) as QueryNodeLeaf;

            return item;
        }
    }

    public class RetrieveQueryVisitor : DefaultQueryVisitor
    {
        private List<QueryNodeRetrieveQuery> _retrieveQueries;
        public IEnumerable<QueryNodeRetrieveQuery> FindRetrieveQueries(QueryNodeScript script)
        {
            // A new list per call leaves lists returned by earlier calls unchanged.
            _retrieveQueries = new List<QueryNodeRetrieveQuery>();
            script.Accept(this);
            return _retrieveQueries;
        }

        /// <summary>
        /// Records the query and returns null instead of descending into it.
        /// </summary>
        public override QueryNode VisitRetrieveQuery(QueryNodeRetrieveQuery item)
        {
            _retrieveQueries.Add(item);
            return null;
        }
    }
    public class RqlBasedAttributeVisitor :DefaultQueryVisitor
    {
        private MetaModel _runtimeModel;
        private IStringReplacer _replacer;
        /// <summary>
        /// Stores the model and replacer before traversing the node, so they are set for the
        /// duration of the visit.
        /// </summary>
        public void PrepareRqlBasedAttributes(MetaModel model, IStringReplacer replacer, QueryNode node)
        {
            _runtimeModel = model;
            _replacer= replacer;
            node.Accept(this);
        }

        public override QueryNode VisitAttribute(QueryNodeAttribute item)
        {
            return base.VisitAttribute(item);
        }
    
    }
}
