/*
 * Walks a query tree and checks dimension, attribute and named link references against the meta
 * model, adding a message for each one that does not resolve. For a retrieve query, it holds the
 * query's parameters while the base traversal runs. Each dimension attribute visited must then
 * have a supplied parameter for every parameter its dimension declares. A missing parameter throws
 * MetaParametersNotFoundException instead of adding a message. After the traversal,
 * ValidateAggregationVisitor is run over the condition part and the filter part. It flags
 * aggregated attributes in conditions and unaggregated attributes in filters.
 */
using WelraTro.Framework.Meta;
using WelraTro.Meta;
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.CALSARIX.MetaProcessing.Validator
{
    internal class ValidateVisitor : DefaultQueryVisitor
    {
        private readonly List<ModelObjectMessage> _messages;
        private readonly MetaModel _model;
        /// <summary>
        /// Non-null only while a retrieve query is being visited. When null, the parameter check in
        /// VisitDimensionAttribute is skipped.
        /// </summary>
        private QueryNodeParameterCollection _parameters;

        internal ValidateVisitor(MetaModel model)
        {
            _messages = new List<ModelObjectMessage>();
            _model = model;
        }

        internal IList<ModelObjectMessage> Messages
        {
            get { return _messages; }
        }

        public override QueryNode VisitDimensionAttribute(QueryNodeDimensionAttribute item)
        {
            // Dimension and Attribute are cast to QueryNodeLeaf, so a node of any other kind makes
            // the cast throw InvalidCastException.
            var runtimeDimension = _model.FindDimension(((QueryNodeLeaf)item.Dimension).Value);
            if (runtimeDimension == null)
            {
                _messages.Add(new ModelObjectMessage("Dimension [{Dimension}] was not found")
                {
                    Dimension = ((QueryNodeLeaf)item.Dimension).Value
                });
            }
            else
            {
                // The attribute is looked up only once the dimension is found, so an unknown
                // dimension produces a single message, not two.
                var attribute = _model.FindAttribute(((QueryNodeLeaf)item.Dimension).Value, ((QueryNodeLeaf)item.Attribute).Value);
                if (attribute == null)
                {
                    _messages.Add(new ModelObjectMessage("Dimension attribute [{Dimension}].[{Attribute}] was not found")
                    {
                        Dimension = ((QueryNodeLeaf)item.Dimension).Value,
                        Attribute = ((QueryNodeLeaf)item.Attribute).Value
                    });
                }

                // The check runs even when the attribute was not found. Example: if dimension D
                // declares P1 and P2 and the query supplies only D.P1, the exception names P2. It
                // aborts the traversal, so messages gathered so far never reach
                // QueryTreeValidator.
                if (_parameters != null)
                {
                    foreach (var parameter in (runtimeDimension).Parameters)
                    {
                        // A supplied parameter matches when its dimension part equals the
                        // dimension's Name and its attribute part equals the parameter's Name.
                        // Both comparisons use case-sensitive ordinal string equality.
                        if (!_parameters.Any(p => ((QueryNodeLeaf)p.ParameterName.Dimension).Value == runtimeDimension.Name && ((QueryNodeLeaf)p.ParameterName.Attribute).Value == parameter.Name))
                        {
                            throw new MetaParametersNotFoundException(runtimeDimension.DefaultDisplayName, parameter.DefaultDisplayName);
                        }
                    }
                }
            }
            return null;
        }

        public override QueryNode VisitLinkQualified(QueryNodeLinkQualified item)
        {
            var dim = _model.FindDimension(((QueryNodeLeaf)item.Dimension).Value);
            if (dim == null)
            {
                _messages.Add(new ModelObjectMessage("Dimension [{Dimension}] was not found")
                {
                    Dimension = ((QueryNodeLeaf)item.Dimension).Value
                });
            }
            else
            {
                // The link is looked up only for a dimension that was found, as with the attribute
                // check.
                var lnk = _model.FindLinkByName(((QueryNodeLeaf)item.Dimension).Value, ((QueryNodeLeaf)item.Link).Value);
                if (lnk == null)
                {
                    _messages.Add(new ModelObjectMessage("A named link ({Link}) was used to link the dimension \"{Dimension}\" that wasn't defined in meta.")
                    {
                        Dimension = ((QueryNodeLeaf)item.Dimension).Value,
                        Link = ((QueryNodeLeaf)item.Link).Value
                    });
                }
            }
            return null;
        }

        public override QueryNode VisitInRangeExpression(QueryNodeInRangeExpression item)
        {
            base.VisitInRangeExpression(item);
            return null;
        }
        public override QueryNode VisitRetrieveQuery(QueryNodeRetrieveQuery item)
        {
            // Parameters are stored before the base traversal so any dimension attribute it visits
            // can see them.
            _parameters = item.Parameters;
            base.VisitRetrieveQuery(item);

            if (item.ConditionPart != null)
            {
                // Each part gets its own visitor so the two lists from the condition and the
                // filter stay apart. In the condition, every attribute under an aggregation is
                // reported.
                var visitor = new ValidateAggregationVisitor();
                item.ConditionPart.Accept(visitor);
                foreach (var attr in visitor.AggregatedNodes)
                {
                    _messages.Add(new ModelObjectMessage("The attribute {Dimension}.{Attribute} were used in a aggregation within a CONDITION. Aggregated attributes must be used in FILTERS.")
                    {
                        Dimension = attr.DimensionName,
                        Attribute = attr.AttributeName
                    });
                }
            }

            if (item.FilterPart != null)
            {
                var visitor = new ValidateAggregationVisitor();
                item.FilterPart.Accept(visitor);
                // The filter reverses the rule: every attribute reached outside an aggregation is
                // reported.
                foreach (var attr in visitor.NonAggregatedNodes)
                {
                    _messages.Add(new ModelObjectMessage("The attribute {Dimension}.{Attribute} were used in a in FILTER without aggregation. Attributes without aggregation must be aggregated to be used in CONDITION.")
                    {
                        Dimension = attr.DimensionName,
                        Attribute = attr.AttributeName
                    });
                }
            }

            // This is reset so dimension attributes visited outside a retrieve query skip the
            // parameter check. It is not reached if a parameter check threw.
            _parameters = null;
            return null;
        }
    }
}
