/*
 * Assigns identifiers to a query tree in one visit. Attribute nodes get a dimension id and an id
 * built from it, aggregations and retrieve columns get ids taken from their inner expression's id,
 * case expressions get numbered names, and links copy dimension ids from matching attributes in
 * their condition. Two dictionaries last for the whole visit and keep names unique: one counts how
 * often each base name has been generated, the other records the distinct link chains seen for
 * each dimension. Suffixes follow first-seen order, so the order in which nodes are visited
 * decides which node keeps the plain name.
 */
namespace WelraTro.CALSARIX.MetaProcessing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Framework.Meta;
    using Shared;
    using Shared.Tree;

    /// <summary>
    /// Returns the query node, after having assigned Ids to all the Attribute and Aggregation nodes.
    /// All acyclic attributes from the same dimensions will have the same dimension id, but different dimension id to attributes on the same link coming from anothe link chain within the 
    /// same dimension.  
    ///     e.g - THE NODE ['Account'.X.[Y].Z]  has two link chains in the Account dimension called [X.Y.Z]  and [X.A.Z].  Thus an attribute node with a z attribute would have 
    /// dimension ids "Account" and "Account_2" for the two link chains [X.Y.Z] and [X.A.Z]. 
    /// </summary>
    public class IdVisitor : DefaultQueryVisitor
    {
        /// <summary>
        /// For each base name, how many names have been generated from it so far; GenerateName
        /// turns this count into the numeric suffix.
        /// </summary>
        private readonly Dictionary<string, int> _idDictionary;

        private List<QueryNodeAttribute> _existingNodes;
        /// <summary>
        /// For each dimension key, the distinct link chains in first-seen order; a chain's position
        /// in its list decides its dimension id suffix.
        /// </summary>
        private Dictionary<string, List<QueryNodeLinkChain>> _dimensionIdDictionary = new Dictionary<string, List<QueryNodeLinkChain>>();
        private MetaModel _runtimeModel;

        public IdVisitor(MetaModel runtimeModel)
        {
            _idDictionary = new Dictionary<string, int>();
            _existingNodes = new List<QueryNodeAttribute>();
            _runtimeModel = runtimeModel;
        }

        /// <summary>
        /// Assigns ids to the nodes of the given query tree.
        /// </summary>
        public void NameNodes(QueryNode item)
        {
            item.Accept(this);
        }

        public override QueryNode VisitPartition(QueryNodePartition item)
        {
            // Attribute nodes are named before the retrieve list and the factset groups, so they
            // take the first, unsuffixed names and the first chain slots.
            item.AttributeNodes.Accept(this);
            item.RetrieveList.Accept(this);
            item.FactsetGroups.Accept(this);

            return null;
        }

        public override QueryNode VisitFactsetGroup(QueryNodeFactsetGroup item)
        {
            item.Links.Accept(this);

            return null;
        }

        public override QueryNode VisitRetrieveItem(QueryNodeRetrieveItem item)
        {
            // The inner expression is visited even when a label already exists, so the ids inside
            // it are still assigned.
            var expressionId = (item.InnerExpression.Accept(this) as IIdNode)?.Id;

            if (item.ColumnLabel != null)
            {
                return null;
            }

            // With no id from the expression, the label takes the next number from the Col counter
            // it shares with unnamed aggregations, e.g. Col_1 and then Col_2.
            item.ColumnLabel = expressionId == null ? new QueryNodeIdentifier(GenerateName("Col", forceSufixNumber: true)) : new QueryNodeIdentifier(expressionId);

            return null;
        }

        public override QueryNode VisitAggregation(QueryNodeAggregation item)
        {
            var expressionId = (item.InnerExpression.Accept(this) as IIdNode)?.Id;

            if (item.Id != null)
            {
                return item;
            }

            // The aggregation name is put in front of the expression id: Sum over Account.Name
            // gives Sum_Account.Name, and a second identical aggregation gives Sum_Account.Name_2.
            item.Id = expressionId == null ? GenerateName("Col", forceSufixNumber: true) : GenerateName(expressionId, null, item.Aggregation.ToString());

            return item;
        }

        public override QueryNode VisitAttribute(QueryNodeAttribute item)
        {
            // A node is skipped only when both ids are set; if just one is set, both are generated
            // again.
            if (item.Id != null && item.DimensionId != null)
            {
                return item;
            }

            item.DimensionId = GenereteDimensionId(item.DimensionName, item.LinkChain, item.FunctionDefinitionName);

            // E.g. dimension id Account_2 with attribute Z gives Account_2.Z, or Account_2.Z(F)
            // when function definition F is present.
            item.Id = string.IsNullOrWhiteSpace(item.FunctionDefinitionName) ? item.DimensionId + "." + item.AttributeName : $"{item.DimensionId}.{item.AttributeName}({item.FunctionDefinitionName})";

            return item;
        }

        /// <inheritdoc />
        public override QueryNode VisitCaseExpression(QueryNodeCaseExpression item)
        {
            // Each visit overwrites the Id with the next number (Case_1, Case_2 and so on), and
            // because base is not called, the WHEN and THEN branches are not visited here.
            item.Id = GenerateName("Case", forceSufixNumber: true);
            return item;
        }

        public override QueryNode VisitLink(QueryNodeLink item)
        {
            // Link dimension ids are filled only when both are unset, and they are copied from
            // attribute nodes in the link condition, so those nodes need a DimensionId already.
            if (item.FromDimensionId == null && item.ToDimensionId == null)
            {
                NodeAttributeVisitor attributeVisitor = new NodeAttributeVisitor(true);
                QueryNodeAttributeCollection _attributeNodes = attributeVisitor.GetUniqueNodeAttributes(item.LinkConditionTree);

                // For the period dimension the function definition must match as well, because
                // each period function gets its own dimension id; First throws when no attribute
                // matches.
                item.FromDimensionId = _attributeNodes.First(a => a.DimensionName == item.FromDimensionName && (_runtimeModel.PeriodDimension.Name != item.FromDimensionName || a.FunctionDefinitionName == item.FromFunctionDefinition)).DimensionId;
                item.ToDimensionId = _attributeNodes.First(a => a.DimensionName == item.ToDimensionName && (_runtimeModel.PeriodDimension.Name != item.ToDimensionName || a.FunctionDefinitionName == item.ToFunctionDefinition)).DimensionId;
            }

            return base.VisitLink(item);
        }

        private string GenereteDimensionId(string dimensionName, QueryNodeLinkChain linkChain, string functionDefinitionName = null)
        {
            // Only the period dimension adds the function to the key, e.g. Time with function F
            // becomes Time(F), so each function has its own chain list.
            if (!string.IsNullOrWhiteSpace(functionDefinitionName) && dimensionName == _runtimeModel.PeriodDimension.Name)
            {
                dimensionName = $"{dimensionName}({functionDefinitionName})";
            }

            var sb = new StringBuilder(dimensionName);

            if (!_dimensionIdDictionary.ContainsKey(dimensionName))
            {
                _dimensionIdDictionary[dimensionName] = new List<QueryNodeLinkChain>();
                _dimensionIdDictionary[dimensionName].Add(linkChain);
            }
            else if (!_dimensionIdDictionary[dimensionName].Contains(linkChain))
            {
                _dimensionIdDictionary[dimensionName].Add(linkChain);
            }

            // Trace for Account: chain A comes first, giving list [A] and id Account; chain B then
            // gives [A, B], index 1 and id Account_2; chain A again finds index 0 and stays
            // Account.
            if (_dimensionIdDictionary[dimensionName].Count() > 1)
            {
                int index = _dimensionIdDictionary[dimensionName].IndexOf(linkChain);
                if (index > 0)
                {
                    sb.AppendFormat("_{0}", index + 1);
                }
            }
            
            return sb.ToString();
        }

        private string GenerateName(string attributeName, string functionName = null, string aggregation = null, string linkName = null, bool forceSufixNumber = false)
        {
            var sb = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(aggregation))
            {
                sb.AppendFormat($"{aggregation}_");
            }

            sb.Append(attributeName);

            if (!string.IsNullOrWhiteSpace(functionName))
            {
                sb.AppendFormat("({0})", functionName);
            }

            string name = sb.ToString();

            // The first use returns the plain name unless forceSufixNumber asks for _1; later uses
            // append the increased count, so Col gives Col_1, Col_2, while X gives X, X_2, X_3.
            if (!_idDictionary.ContainsKey(name))
            {
                _idDictionary[name] = 1;

                if (forceSufixNumber)
                {
                    sb.AppendFormat($"_{ _idDictionary[name] }");
                }
                else
                {
                    return name;
                }
            }
            else
            {
                _idDictionary[name]++;

                sb.AppendFormat($"_{ _idDictionary[name] }");
            }
            
            return sb.ToString();
        }

    }
}
