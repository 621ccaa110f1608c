/*
 * Splits one query partition into factset groups that can each be processed on their own, and
 * returns them in one collection. CreateFactsetGroups first adds any resolved RQL columns to the
 * partition. It then builds one group per factset dimension and function definition, and narrows
 * each group's attributes, links and conditions according to how many groups were found. Extra
 * GroupAll groups are then built from group-all attributes, one for each dimension block and
 * primary dimension, with their links re-oriented around that dimension. A final pass gives every
 * group its auto conditions, node replacement and deduplicated attributes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WelraTro.Framework.Meta;
using WelraTro.Framework.Meta.LinkAnalyzer;
using WelraTro.CALSARIX.MetaProcessing.Visitor;
using WelraTro.CALSARIX.Rql.Parser;
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;
using WelraTro.CALSARIX.Shared.Visitors;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Collections.Generic;


namespace WelraTro.CALSARIX.MetaProcessing
{
    /// <summary>
    /// Divides a query into sub queries based on the factset dimensions used in the query.
    /// The generated queries are returned as an unlinked collection where each query can be processed individually.
    /// </summary>
    internal class FactsetGroupFinder
    {
        /// <summary>
        /// Passed to the link finder, the RQL column resolver, the period attribute helper, the RQL
        /// parser and the node replacer visitor.
        /// </summary>
        private readonly INodeAttributeBuilder _attributeNodeBuilder;
        /// <summary>
        /// Used only when constructing LinkFinder and AutoConditionChecker.
        /// </summary>
        private readonly IStringReplacer _replacer;
        /// <summary>
        /// Source of dimension types, dimension lookups by name, the period dimension and the auto
        /// condition dimensions.
        /// </summary>
        private readonly MetaModel _runtimeModel;

        /// <summary>
        /// Stores the dependencies as given, without checking them.
        /// </summary>
        public FactsetGroupFinder(INodeAttributeBuilder nodeAttributeBuilder, IStringReplacer replacer, MetaModel runtimeModel)
        {
            _attributeNodeBuilder = nodeAttributeBuilder;
            _replacer = replacer;
            _runtimeModel = runtimeModel;
        }

        /// <summary>
        /// Adds attributes to part.AttributeNodes as a side effect. getAllowedCompanyCodes is
        /// invoked only when a companies condition is built in the final pass.
        /// </summary>
        internal QueryNodeFactsetGroupCollection CreateFactsetGroups(QueryNodePartition part, CompaniesResolver getAllowedCompanyCodes)
        {
            var factsetGroups = new QueryNodeFactsetGroupCollection();

            // One instance is reused throughout to collect the unique attribute nodes of a group
            // after each change.
            var attributeVisitor = new NodeAttributeVisitor(true);

            // Used once below to collect the aggregation nodes of the partition.
            var factsetDims = new NodeAggregationVisitor();

            PrimaryPartitionNodeAttributeVisitor primaryPartitionAttributeVisitor = new();
            // These dimension names come from the retrieve list and become each group's
            // PrimaryDimensions, filtered per group when there are several groups.
            var primaryDimensions = primaryPartitionAttributeVisitor.GetUniqueDimensionNames(part.RetrieveList);

            // Make sure all resolved RQL columns are in the query
            // Must be done before finding the factset dims
            foreach (var attr in ResolveRqlColumns(part).Except(part.AttributeNodes).ToArray())
                part.AttributeNodes.Add(attr);

            //check if there are factset defined dimensions in part.AttributeNodes
            var factsetLinks = part.AttributeNodes.Where(a => CALSARIXHelper.IsFactsetDimension(a.DimensionName, _runtimeModel))
                .Select(a => a.DimensionName)
                .Distinct()
                .ToHashSet();

            //if there are, get links and present them as real dimensions instead of factset dimensions
            var factsetLinkCollection = factsetLinks.Any()
                ? new LinkLocator().FindDirectLinks(_runtimeModel, factsetLinks, factsetLinks).ToList()
                : null;

            // If this is empty, the loop below scans every partition attribute instead of only the
            // attributes inside aggregations.
            var aggregations = factsetDims.GetUniqueNodeAttributes(part).ToArray();

            // Find the required factsets from the aggregation nodes, or from all attributes when there are none
            var aggregationAttributes = !aggregations.Any()
                ? part.AttributeNodes.AsEnumerable()
                : aggregations.SelectMany(a => attributeVisitor.GetUniqueNodeAttributes(a)).Distinct().ToArray();

            // Builds at most one group per factset name and function definition pair. An attribute
            // is skipped when an existing group with the same function definition already has its
            // dimension as master or detail. For example, with a direct link A->B, an attribute on
            // A creates a group with master B and detail A, and a later attribute on B with the
            // same function definition is skipped.
            foreach (var nodeAttr in aggregationAttributes)
            {
                if (!CALSARIXHelper.IsFactsetDimension(nodeAttr.DimensionName, _runtimeModel)
                    || factsetGroups.Any(fg => (nodeAttr.DimensionName == fg.MasterFactsetName || nodeAttr.DimensionName == fg.DetailFactsetName)
                                               && nodeAttr.FunctionDefinitionName == fg.FunctionDefinitionName))
                    continue;

                // The cast throws InvalidCastException if the dimension node is not a leaf.
                var factsetName = ((QueryNodeLeaf)nodeAttr.DimensionAttribute.Dimension).Value;
                // When no factset links were found the collection is null, the null-conditional
                // yields null, and the group gets no detail factset.
                var factsetLink = factsetLinkCollection?.Find(lnk => lnk.FromName == factsetName || lnk.ToName == factsetName);

                // The master is the link's target and the detail is its source, so linked factsets
                // share one group.
                factsetGroups.AddItem(new QueryNodeFactsetGroup
                {
                    MasterFactsetName = factsetLink == null ? factsetName : factsetLink.ToName,
                    DetailFactsetName = factsetLink?.FromName,
                    FunctionDefinitionName = nodeAttr.FunctionDefinitionName
                });
            }

            // Create a default factset group with all attributes
            // Primary partitions outside attributes are allowed
            var factsetGroupCount = factsetGroups.Count();
            // Zero groups means no factset dimension was found, one group takes the whole
            // partition, and several groups split the partition's attributes and conditions.
            switch (factsetGroupCount)
            {
                // The default group covers the whole partition with no function definition and
                // keeps the full condition.
                case 0:
                    var currentFactsetGroup = new QueryNodeFactsetGroup
                    {
                        ConditionPart = part.ConditionPart,
                        FunctionDefinitionName = null,
                        AttributeNodes = part.AttributeNodes,
                        PrimaryDimensions = primaryDimensions,
                        PrimaryAttributes = new List<QueryNodeAttribute>(part.AttributeNodes)
                    };

                    // Deduplicated before FindLinks, which starts from the attributes on primary
                    // dimensions.
                    currentFactsetGroup.AttributeNodes = attributeVisitor.GetUniqueNodeAttributes(currentFactsetGroup);
                    FindLinks(currentFactsetGroup);

                    factsetGroups.AddItem(currentFactsetGroup);

                    break;
                // The single group takes the partition's full condition and attributes instead of
                // filtering them.
                case 1:
                    var currentGroup = factsetGroups.First();
                    currentGroup.ConditionPart = part.ConditionPart;
                    currentGroup.AttributeNodes = part.AttributeNodes;
                    currentGroup.PrimaryDimensions = primaryDimensions;

                    //Add dims in retrieve that will at least be available from the single factset group
                    currentGroup.PrimaryAttributes = new List<QueryNodeAttribute>(currentGroup.AttributeNodes);
                    // Adds period attributes when any attribute carries a function definition; see
                    // AddAttributesForFunctionDefinition.
                    currentGroup.AttributeNodes.AddRange(AddAttributesForFunctionDefinition(part.AttributeNodes));
                    FindLinks(currentGroup);

                    // Recomputed after FindLinks, because RQL resolution inside it may have added
                    // attributes.
                    currentGroup.AttributeNodes = attributeVisitor.GetUniqueNodeAttributes(currentGroup);
                    break;
                default:
                    {
                        // Attributes inside grouped retrieve expressions without a case column.
                        // They may join a group for their factset even when their function
                        // definition differs from the group's.
                        var newIndividualFactsetGroups = part.RetrieveList.Where(r => r.HasGroupBy).Where(r => !r.HasCaseColumn)
                        .SelectMany(r => attributeVisitor.GetUniqueNodeAttributes(r.InnerExpression)).ToArray();

                        foreach (var factsetGroup in factsetGroups)
                        {
                            // Add attributes for each unique factset found
                            factsetGroup.AttributeNodes = new QueryNodeAttributeCollection();

                            // Non-factset attributes are always kept. A factset attribute is kept
                            // only when its dimension leaf value is this group's master or detail
                            // name and its function definition matches the group's or it is in the
                            // list above.
                            foreach (var attr in part.AttributeNodes)
                            {
                                if (!CALSARIXHelper.IsFactsetDimension(attr.DimensionName, _runtimeModel)
                                    || ((((QueryNodeLeaf)attr.DimensionAttribute.Dimension).Value == factsetGroup.MasterFactsetName
                                         || ((QueryNodeLeaf)attr.DimensionAttribute.Dimension).Value == factsetGroup.DetailFactsetName)
                                        && (attr.FunctionDefinitionName == factsetGroup.FunctionDefinitionName || newIndividualFactsetGroups.Contains(attr))))
                                {
                                    factsetGroup.AttributeNodes.Add(attr);
                                }
                            }

                            //Add dims in retrieve that will at least be available from the factset group
                            factsetGroup.AttributeNodes.AddRange(AddAttributesForFunctionDefinition(factsetGroup.AttributeNodes));
                            // Filtered before FindLinks, because FindLinks chooses its starting
                            // attributes from PrimaryDimensions.
                            factsetGroup.PrimaryDimensions = primaryDimensions.Where(d => factsetGroup.AttributeNodes.Any(n => n.DimensionName == d)).ToArray();

                            FindLinks(factsetGroup);

                            // Only dimensions at either end of a found link survive. If FindLinks
                            // found no links this set stays empty and the filter below removes
                            // every attribute.
                            var keepDimensions = new HashSet<string>();
                            foreach (var link in factsetGroup.Links)
                            {
                                keepDimensions.Add(link.FromDimensionName);
                                keepDimensions.Add(link.ToDimensionName);
                            }

                            var conditionRemover = new NodeRemover();

                            // Remove unnecessary attribute nodes
                            var attributes = new QueryNodeAttributeCollection();
                            attributes.AddRange(factsetGroup.AttributeNodes.Where(a => keepDimensions.Any(k => k == a.DimensionName)));
                            factsetGroup.AttributeNodes = attributes;
                            //Add dims in retrieve that will later be available from the factset group
                            factsetGroup.PrimaryAttributes = new List<QueryNodeAttribute>(factsetGroup.AttributeNodes);
                            // The group's condition is the partition's condition reduced to the
                            // kept dimensions.
                            factsetGroup.ConditionPart =
                                conditionRemover.RemoveInvalidConditions(part.ConditionPart, keepDimensions);

                            factsetGroup.AttributeNodes = attributeVisitor.GetUniqueNodeAttributes(factsetGroup);

                            // Filtered again against the deduplicated attributes.
                            factsetGroup.PrimaryDimensions = primaryDimensions.Where(pd =>
                                factsetGroup.AttributeNodes.Any(a => a.DimensionName == pd)).ToArray();
                        }

                        break;
                    }
            }


            // The visitor yields the group-all attributes and the aggregating attributes. The
            // dimensions of the group-all attributes act as primary dimensions for the GroupAll
            // groups.
            GroupAttributeFinder groupAttributeFinder = new();
            groupAttributeFinder.DoVisit(part);
            var groupAllAttributes2 = groupAttributeFinder.GroupAllAttributes;
            var aggregatingAttributes2 = groupAttributeFinder.AggregationAttributes;
            var primaryDimensions2 = groupAllAttributes2.Select(a => a.DimensionName).ToHashSet();

            // Leave out pivot dimensions that are not reached through the factset links
            if (primaryDimensions2.Any(d => _runtimeModel.MetaDimensions[d].DimensionType == DimensionType.AccountDimension))
            {
                // Selects account dimensions that no factset link reaches as its target dimension.
                // When there are no factset links, every account dimension in the set is selected.
                var unwantedFactsetAllDims = primaryDimensions2.Where(d => _runtimeModel.MetaDimensions[d].DimensionType == DimensionType.AccountDimension
                    && (factsetLinkCollection == null || !factsetLinkCollection.Any(lnk => lnk.ToDimension.Name == d)));
                // ToArray materializes the matches first, since ExceptWith would otherwise modify
                // the set while it is still being enumerated.
                groupAllAttributes2.ExceptWith(groupAllAttributes2.Where(a => unwantedFactsetAllDims.Contains(a.DimensionName)).ToArray());
            }

            // Find "independent" dimensions
            if (groupAllAttributes2.Any())
            {
                // Non-account dimensions used by the partition. A dimension d is dropped only when
                // the primary set holds no other name: with primaries {Customer} the Customer
                // dimension is dropped, with {Customer, Product} both stay.
                var allUsedDimensions = part.AttributeNodes.Select(a => a.DimensionName).Distinct()
                .Where(d => _runtimeModel.MetaDimensions[d].DimensionType != DimensionType.AccountDimension
                            && primaryDimensions2.Any(pd => pd != d)).ToHashSet();

                // Each returned block is a group of dimensions, matched below by name.
                var dimensionPartitions = new LinkLocator().GetDimensionPartitions(_runtimeModel,
                    primaryDimensions2, allUsedDimensions);

                foreach (var dimensionBlock in dimensionPartitions)
                {
                    // Collects the non-aggregating attributes on the block's dimensions and groups
                    // them by function definition. A group is kept only if at least one of its
                    // attributes is a group-all attribute with the same function definition.
                    var attributesInBlock = dimensionBlock.SelectMany(d => part.AttributeNodes.Where(a => a.DimensionName == d.Name
                     && !aggregatingAttributes2.Contains(a)))
                      .GroupBy(a => a.FunctionDefinitionName)
                      .Where(g => g.Any(ga => groupAllAttributes2.Where(a => a.FunctionDefinitionName == g.Key).Contains(ga)))
                      .ToArray();

                    // One GroupAll group is created per primary dimension in the block and per
                    // function definition group. For example, two primaries and two function
                    // definitions give four groups.
                    foreach (var dimName in primaryDimensions2.Where(dimName => dimensionBlock.Any(dbDim => dbDim.Name == dimName)))
                    {
                        foreach (var group in attributesInBlock)
                        {
                            // The group starts empty, with every dimension it holds counted as
                            // primary.
                            var factsetGroup = new QueryNodeFactsetGroup()
                            {
                                FactsetGroupType = FactsetGroupType.GroupAll,
                            };
                            factsetGroup.AttributeNodes.AddRange(group);
                            factsetGroup.PrimaryDimensions = factsetGroup.AttributeNodes.Select(a => a.DimensionName).Distinct().ToArray();
                            factsetGroup.PrimaryAttributes = new List<QueryNodeAttribute>(factsetGroup.AttributeNodes);

                            FindLinks(factsetGroup);
                            // Called after FindLinks, so the links it orders start from dimName.
                            CenterLinksOnDimension(factsetGroup, dimName);

                            var conditionRemover = new NodeRemover();
                            // Keeps only the conditions on the dimensions of this group's
                            // attributes.
                            factsetGroup.ConditionPart =
                                conditionRemover.RemoveInvalidConditions(part.ConditionPart,
                                    group.Select(d => d.DimensionName));

                            factsetGroup.AttributeNodes = attributeVisitor.GetUniqueNodeAttributes(factsetGroup);

                            factsetGroups.AddItem(factsetGroup);
                        }
                    }
                }
            }

            // Covers every group, including the GroupAll ones. Auto conditions are added before
            // the node replacer visits the group.
            foreach (var factsetGroup in factsetGroups)
            {
                AddAutoConditions(factsetGroup, part, getAllowedCompanyCodes);

                var nodeVisitor = new FactsetGroupAttributeNodeReplacerVisitor(_attributeNodeBuilder, _runtimeModel);
                factsetGroup.Accept(nodeVisitor);

                // Recomputed because the replacer visitor may change the group's nodes.
                factsetGroup.AttributeNodes = attributeVisitor.GetUniqueNodeAttributes(factsetGroup);
            }

            return factsetGroups;
        }

        /// <summary>
        /// Keeps finding links and resolving RQL columns until no new dimension appears. The
        /// starting attributes are those on primary dimensions. If no primary dimension is an
        /// account dimension, which includes the case of no primary dimensions at all, the account
        /// dimension attributes are added too. The starting list is fixed before the loop, so newly
        /// resolved attributes only widen the second argument to FindLinks.
        /// </summary>
        private void FindLinks(QueryNodeFactsetGroup factsetGroup)
        {
            bool resolveMore;
            var attributes = factsetGroup.AttributeNodes.Where(a => factsetGroup.PrimaryDimensions.Any(d => d == a.DimensionName)).ToList();
            if (factsetGroup.PrimaryDimensions.All(d => !(_runtimeModel.MetaDimensions[d].DimensionType == DimensionType.AccountDimension)))
            {
                // Make sure multifact dimensions are approved for read attribute operations
                attributes.AddRange(factsetGroup.AttributeNodes.Where(a => _runtimeModel.MetaDimensions[a.DimensionName].DimensionType == DimensionType.AccountDimension));
            }

            do
            {
                factsetGroup.Links = new LinkFinder(_attributeNodeBuilder, _replacer)
                    .FindLinks(_runtimeModel, attributes, factsetGroup.AttributeNodes);

                // Watch out! This function also modifies the query part! 
                resolveMore = ResolveRqlColumnsOnFactset(factsetGroup);
            } while (resolveMore);
        }

        /// <summary>
        /// Rebuilds the links outward from dimensionName. A link is kept as is when its source is
        /// already reached, and reversed into a left outer join when only its target is reached.
        /// For example, with A-&gt;B and C-&gt;B centered on A, the first pass keeps A-&gt;B and
        /// then reverses C-&gt;B into B-&gt;C. A pass that reaches no link while links remain
        /// throws CalsarixLinksMissingException listing the rest. With no links, the group's links
        /// are left unchanged.
        /// </summary>
        private void CenterLinksOnDimension(QueryNodeFactsetGroup factsetGroup, string dimensionName)
        {
            var unusedLinks = new HashSet<QueryNodeLink>(factsetGroup.Links);

            if (!unusedLinks.Any())
                return;

            var usedDimensions = new HashSet<string> { dimensionName };

            var centeredLinks = new List<QueryNodeLink>();

            while (unusedLinks.Any())
            {
                // The ToArray snapshots are needed because the set is modified right after.
                // Forward links are taken before reversed ones in each pass.
                var newLinks = unusedLinks.Where(link => usedDimensions.Contains(link.FromDimensionName)).ToArray();

                usedDimensions.AddRange(newLinks.Select(n => n.ToDimensionName));

                unusedLinks.RemoveAll(newLinks);

                centeredLinks.AddRange(newLinks);

                var reverseLinks = unusedLinks.Where(link => usedDimensions.Contains(link.ToDimensionName)).ToArray();

                usedDimensions.AddRange(reverseLinks.Select(n => n.FromDimensionName));

                unusedLinks.RemoveAll(reverseLinks);

                centeredLinks.AddRange(reverseLinks.Select(ReverseLink));

                if (newLinks.Length + reverseLinks.Length == 0)
                    throw new CalsarixLinksMissingException(unusedLinks.Select(x => x.FromDimensionName + " -> " + x.ToDimensionName));
            }

            factsetGroup.Links = new QueryNodeLinkCollection(centeredLinks);
        }

        /// <summary>
        /// Copies the link, swaps its source and target names, ids and attributes, and always sets
        /// LeftOuterJoin whatever the original type was. Returns null for null.
        /// </summary>
        private static QueryNodeLink ReverseLink(QueryNodeLink link)
        {
            if (link == null)
                return null;

            return new QueryNodeLink(link)
            {
                ToDimensionName = link.FromDimensionName,
                ToDimensionId = link.FromDimensionId,
                ToDimensionAttributes = link.FromDimensionAttributes,

                FromDimensionName = link.ToDimensionName,
                FromDimensionId = link.ToDimensionId,
                FromDimensionAttributes = link.ToDimensionAttributes,

                LinkType = Shared.LinkType.LeftOuterJoin,
            };
        }

        /// <summary>
        /// Adds resolved attributes not already in the group. Returns true only if one of them
        /// brings a dimension name the group lacked. Each check sees the attributes added earlier
        /// in the same loop, so if the group already holds Customer attributes and Customer.Name
        /// and Region.Code are resolved, only Region makes it return true.
        /// </summary>
        private bool ResolveRqlColumnsOnFactset(QueryNodeFactsetGroup factsetGroup)
        {
            bool didExpand = false;
            var resolvedAttributes = ResolveRqlColumns(factsetGroup).Except(factsetGroup.AttributeNodes).ToArray();

            foreach (var newAttribute in resolvedAttributes)
            {
                if (factsetGroup.AttributeNodes.All(a => a.DimensionName != newAttribute.DimensionName))
                    didExpand = true;

                factsetGroup.AttributeNodes.Add(newAttribute);
            }

            return didExpand;
        }

        /// <summary>
        /// Runs an RqlColumnResolver over any query node, either the partition or a factset group,
        /// and returns the attributes it created.
        /// </summary>
        private IEnumerable<QueryNodeAttribute> ResolveRqlColumns(QueryNode queryNode)
        {
            var visitor = new RqlColumnResolver(_attributeNodeBuilder, _runtimeModel);
            queryNode.Accept(visitor);
            return visitor.NewAttributes;
        }

        /// <summary>
        /// Returns nothing unless some attribute has a function definition. Otherwise it returns a
        /// plain period attribute when no period attribute exists yet, plus one period attribute
        /// for each distinct function definition name among the attributes, including a null name.
        /// </summary>
        private IEnumerable<QueryNodeAttribute> AddAttributesForFunctionDefinition(QueryNodeAttributeCollection attributeNodes)
        {
            var newAttributes = new List<QueryNodeAttribute>();
            if (attributeNodes.Any(attr => attr.FunctionDefinition != null))
            {
                if (!attributeNodes.Any(attr => attr.DimensionName.Equals(_runtimeModel.PeriodDimension.Name)))
                    newAttributes.Add(CALSARIXHelper.CreatePeriodAttribute(_runtimeModel, _attributeNodeBuilder, null));

                newAttributes.AddRange(attributeNodes.Select(attr => attr.FunctionDefinitionName).Distinct().Select(funcDef => CALSARIXHelper.CreatePeriodAttribute(_runtimeModel, _attributeNodeBuilder, funcDef)));
            }

            return newAttributes;
        }

        /// <summary>
        /// With links, the condition for the first link's source dimension goes into the group
        /// condition, and each link's target dimension condition goes into that link's condition
        /// tree. Without links, every distinct attribute dimension adds to the group condition. A
        /// dimension whose removal dimensions appear in the partition gets the companies condition
        /// instead of its parsed auto condition, and a null condition adds nothing.
        /// </summary>
        private void AddAutoConditions(QueryNodeFactsetGroup factsetGroup, QueryNodePartition partition, CompaniesResolver getAllowedCompanyCodes)
        {
            var parser = new AutoConditionChecker(_attributeNodeBuilder, _replacer);
            if (factsetGroup.Links.Any())
            {
                var dimensionName = factsetGroup.Links.First().FromDimensionName;
                var dimension = _runtimeModel.MetaDimensions[dimensionName];
                var condition = ShouldIgnoreAutoConditions(dimension, partition.Dimensions)
                    ? GetCompaniesCondition(dimension, getAllowedCompanyCodes)
                    : parser.ParseAutoCondition(dimension);
                if (condition != null)
                {
                    factsetGroup.ConditionPart = AddToCondition(factsetGroup.ConditionPart, condition);
                }

                foreach (var link in factsetGroup.Links)
                {
                    var linkDimension = _runtimeModel.MetaDimensions[link.ToDimensionName];
                    var linkCondition = ShouldIgnoreAutoConditions(linkDimension, partition.Dimensions)
                        ? GetCompaniesCondition(linkDimension, getAllowedCompanyCodes)
                        : parser.ParseAutoCondition(linkDimension);
                    if (linkCondition != null)
                    {
                        link.LinkConditionTree = AddToCondition(link.LinkConditionTree, linkCondition);
                    }
                }
            }
            else
            {
                // In case the factset groups are not connected - add conditions for all dims in the group unless
                // it should be ignored
                var dims = factsetGroup.AttributeNodes.Select(attr => attr.DimensionName).Distinct();
                foreach (var dim in dims)
                {
                    var dimension = _runtimeModel.MetaDimensions[dim];
                    var condition = ShouldIgnoreAutoConditions(dimension, partition.Dimensions)
                        ? GetCompaniesCondition(dimension, getAllowedCompanyCodes)
                        : parser.ParseAutoCondition(dimension);
                    if (condition != null)
                    {
                        factsetGroup.ConditionPart = AddToCondition(factsetGroup.ConditionPart, condition);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for period dimensions or when no company code attribute is found. Otherwise
        /// it builds an IN condition over the allowed company codes and parses it into a predicate
        /// node.
        /// </summary>
        private QueryNodePredicateExpression GetCompaniesCondition(MetaDimension dimension, CompaniesResolver getAllowedCompanyCodes)
        {
            if (dimension.DimensionType == DimensionType.PeriodDimension)
            {
                // Ignore time dimensions in this regard
                return null;
            }

            var attr = FindCompanyCodeAttribute(dimension, _runtimeModel.AutoConditionDimensions);
            if (attr == null)
                return null;

            var condition = CreateCompaniesCondition(attr, getAllowedCompanyCodes());
            return GetQueryNode(condition);
        }

        /// <summary>
        /// A dimension that is its own removal dimension takes the first reverse link with exactly
        /// one target attribute. Any other dimension looks up its removal dimension among the auto
        /// condition dimensions and uses the default link to it when that link has exactly one
        /// source attribute. In every other case it returns null.
        /// </summary>
        private static DimensionAttribute FindCompanyCodeAttribute(
            MetaDimension dimension,
            IDictionary<string, MetaDimension> autoConditionDimensions)
        {
            if (dimension.Name == dimension.AutoConditionRemovalDimension)
            {
                var link = dimension.ReverseLinks.FirstOrDefault(l => l.ToAttributes?.Count == 1);
                return link == null ? null : link.ToAttributes.First();
            }

            if (!autoConditionDimensions.TryGetValue(dimension.AutoConditionRemovalDimension, out var attrDim))
            {
                return null;
            }

            var attrLink = dimension.FindDefaultLink(attrDim);
            if (attrLink == null || attrLink.FromAttributes?.Count != 1)
            {
                return null;
            }

            return attrLink.FromAttributes.First();
        }

        /// <summary>
        /// NULL is appended to the value list, so for two formatted codes a and b the value is
        /// "a,b,NULL" and rows with no code also match. isString is true only for text attributes.
        /// </summary>
        private static RqlCondition CreateCompaniesCondition(DimensionAttribute attr, IReadOnlyCollection<string> allowedCompanyCodes)
        {
            bool isString = attr.DataType == DataType.Text;
            var condition = new RqlCondition(
                attr.MetaDimension.Name,
                attr.Name,
                RqlOperator.In,
                string.Join(",", RqlHelper.MakeCondition(allowedCompanyCodes, isString)) + ",NULL")
            {
                LogicalOperator = RqlLogicalOperator.And,
            };

            return condition;
        }

        /// <summary>
        /// Renders the condition to RQL text and parses it back. The cast throws if the root's
        /// inner expression is not a predicate.
        /// </summary>
        private QueryNodePredicateExpression GetQueryNode(RqlCondition condition)
        {
            var ast = new RqlParser();
            return (QueryNodePredicateExpression)ast.GetQueryTree(condition.ToString(), _attributeNodeBuilder, null)
                .Root.InnerExpression;
        }

        /// <summary>
        /// True when any of the dimension's removal dimensions is among the partition's dimension
        /// names. A null dimension or a null removal list gives false.
        /// </summary>
        private static bool ShouldIgnoreAutoConditions(MetaDimension currentDimension, string[] allUsedDimensionNames)
        {
            var removalDimensions = currentDimension?.AutoConditionRemovalDimensions;
            return removalDimensions?.Any(dim => allUsedDimensionNames.Contains(dim)) ?? false;
        }

        /// <summary>
        /// The existing condition stays on the left. Adding x and then y to null gives AND(x, y).
        /// </summary>
        private static QueryNodePredicateExpression AddToCondition(QueryNodePredicateExpression condition, QueryNodePredicateExpression expr)
        {
            if (condition != null)
            {
                return new QueryNodeAndOrExpression(condition, expr, "AND");
            }

            return expr;
        }
    }
}
