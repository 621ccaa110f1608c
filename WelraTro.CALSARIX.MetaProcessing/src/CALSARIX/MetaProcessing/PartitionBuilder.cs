/*
 * Splits an RQL retrieve query into partitions, each covering one group of dimensions returned by
 * LinkLocator, and stores them in the query's Partitions collection. CreatePartitions numbers the
 * columns, picks the primary dimensions, and builds each partition from a fresh clone of the
 * query. It removes WHEN, filter, condition and parameter parts that fall outside the group,
 * resolves columns and attaches factset groups. SetIds is run after CreatePartitions, because it
 * only walks the partitions that call added.
 */
using WelraTro.Framework.Meta;
using WelraTro.Framework.Meta.LinkAnalyzer;
using WelraTro.CALSARIX.MetaProcessing.Visitor;
using WelraTro.CALSARIX.Rql;
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.CALSARIX.MetaProcessing
{
    public class PartitionBuilder
    {
        private readonly INodeAttributeBuilder _attributeNodeBuilder;
        private readonly IStringReplacer _replacer;
        private readonly LinkLocator _linkLocator;
        private readonly QueryNodeRetrieveQuery _query;
        private readonly MetaModel _runtimeModel;


        /// <summary>
        /// The constructor replaces any existing Partitions on the passed query with an empty
        /// collection, so the builder changes the caller's query object.
        /// </summary>
        public PartitionBuilder(QueryNodeRetrieveQuery query, INodeAttributeBuilder attributeNodeBuilder, IStringReplacer replacer, MetaModel model)
        {
            _query = query;
            _query.Partitions = new QueryNodePartitionCollection();
            _runtimeModel = model;
            _linkLocator = new LinkLocator();
            _attributeNodeBuilder = attributeNodeBuilder;
            _replacer = replacer;
        }

        public void CreatePartitions(CompaniesResolver getAllowedCompanyCodes)
        {
            // Columns are numbered from zero in list order; for example, three retrieve items get
            // 0, 1 and 2.
            int colOrder = 0;
            foreach (var retrieveItem in _query.RetrieveList)
                // tag retrieve columns with user submitted order, will be important later on
                retrieveItem.ColumnOrder = colOrder++;

            // This throws when the query has no primary dimension, so the set is never empty past
            // this point.
            var primaryDimensionNames = GetPrimaryDimensionNames();
            var allUniqueDimensionNames = new NodeAttributeVisitor(visitAttributeNodes: true).GetUniqueDimensionNames(_query);

            //  Try finding FactsetDimension on rows dimension...
            if (primaryDimensionNames.All(dimName => _runtimeModel.FindDimension(dimName).DimensionType != DimensionType.Factset))
            {
                // If none of the primary dimensions is a Factset, every Factset dimension used
                // anywhere in the query is added. For example, rows on Customer plus a filter on a
                // Factset dimension Sales give the primary set {Customer, Sales}.
                primaryDimensionNames = primaryDimensionNames.Union(allUniqueDimensionNames.Where(dimName => _runtimeModel.FindDimension(dimName).DimensionType == DimensionType.Factset)).ToHashSet();
            }

            //  ...and if we still didn't find it then check filter, split and condition dimensions (all query dimensions instead rows only)
            if (!primaryDimensionNames.Any())
            {
                primaryDimensionNames = allUniqueDimensionNames.ToHashSet();
            }

            // The secondary set is every query dimension not already primary; each returned
            // partition is an array of MetaDimension.
            var partitions = _linkLocator.GetDimensionPartitions(_runtimeModel, primaryDimensionNames, allUniqueDimensionNames.Except(primaryDimensionNames).ToHashSet());

            int order = 0;
            foreach (var partition in partitions)
            {
                // The order is pre-incremented, so the first partition is 1, and it still advances
                // for dropped partitions; if partition 2 returns null, the kept ones are numbered
                // 1 and 3.
                var queryPartition = CreatePartition(_query, partition, getAllowedCompanyCodes, ++order);
                if (queryPartition != null)
                    _query.Partitions.Add(queryPartition);
            }
        }

        private HashSet<string> GetPrimaryDimensionNames()
        {
            var visitor = new PrimaryPartitionNodeAttributeVisitor();
            var primaryDimensionNames = visitor.GetUniqueDimensionNames(_query).ToHashSet();
            if (primaryDimensionNames.Count > 0)
                return primaryDimensionNames;
            // The query's RQL, cut to at most 32000 characters, is attached under the "RQL" key of
            // the exception data.
            throw new RqlStatementException("No primary dimension in query") { Data = { ["RQL"] = StringUtils.Ellipsify(_query.ToRql(), 32000, "...") } };
        }

        /// <summary>
        /// Creates a partition out of the original query, removing redundancies, invalid conditions and parameters.
        /// </summary>
        private QueryNodePartition CreatePartition(QueryNodeRetrieveQuery originalQuery, MetaDimension[] dimensionPartitions, CompaniesResolver getAllowedCompanyCodes, int partitionOrder)
        {
            var remover = new NodeRemover();
            // Each partition works on its own clone, so pruning one partition leaves the original
            // query intact for the next.
            var cloned = (QueryNodeRetrieveQuery)originalQuery.Clone();
            var dimensionNames = dimensionPartitions.Select(dim => dim.Name).ToArray();
            var partition = new QueryNodePartition(cloned.QueryId, partitionOrder);

            if (cloned.RetrieveList != null)
            {
                foreach (var caseExp in new CaseExpressionVisitor().GetCaseExpressions(cloned.RetrieveList))
                    foreach (var whenThen in caseExp.WhenThenExpressions)
                    {
                        // When pruning a WHEN condition gives null, the original condition is left
                        // in place.
                        var normalWhen = remover.RemoveInvalidConditions(whenThen.When, dimensionNames);
                        if (normalWhen != null)
                            whenThen.When = normalWhen;
                    }
                // If no retrieve items remain for these dimensions, the partition is dropped and
                // CreatePartitions skips the null result.
                partition.RetrieveList = remover.RemoveRetrieveItems(cloned.RetrieveList, dimensionNames);
            }
            // remove partition if no new retrieve items exist
            if (!partition.RetrieveList.Any())
                return null;

            if (cloned.FilterPart != null)
                partition.FilterPart = remover.RemoveInvalidConditions(cloned.FilterPart, dimensionNames);

            if (cloned.ConditionPart != null)
                partition.ConditionPart = remover.RemoveInvalidConditions(cloned.ConditionPart, dimensionNames);

            if (cloned.Parameters != null)
                partition.Parameters = remover.RemoveInvalidParameters(cloned.Parameters, dimensionNames, _runtimeModel);

            var columnResolver = new RqlColumnResolver(_attributeNodeBuilder, _runtimeModel);
            // The resolver may return a different node, so its result replaces the partition.
            partition = (QueryNodePartition)partition.Accept(columnResolver);
            partition.AttributeNodes = new NodeAttributeVisitor(visitAttributeNodes: false).GetUniqueNodeAttributes(partition);
            partition.SelectSpec = (QueryNodeSpec)cloned.SelectSpec.Clone();

            var fgFinder = new FactsetGroupFinder(_attributeNodeBuilder, _replacer, _runtimeModel);
            partition.FactsetGroups = fgFinder.CreateFactsetGroups(partition, getAllowedCompanyCodes);
            partition.AttributeNodes = new QueryNodeAttributeCollection();
            // This overwrites the attribute nodes gathered before the factset groups were built
            // with the distinct nodes of all factset groups.
            partition.AttributeNodes.AddRange(partition.FactsetGroups.SelectMany(fg => fg.AttributeNodes).Distinct());
            return partition;
        }

        /// <summary>
        /// Fills up missing part ids
        /// </summary>
        public void SetIds()
        {
            foreach (var partition in _query.Partitions)
            {
                // A new IdVisitor is created for each partition.
                var idVisitor = new IdVisitor(_runtimeModel);
                partition.Accept(idVisitor);
            }
        }
    }
}
