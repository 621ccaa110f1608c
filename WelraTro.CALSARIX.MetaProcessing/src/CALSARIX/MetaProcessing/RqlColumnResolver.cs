/*
 * Replaces each visited attribute node whose model attribute has an RQL formula with the
 * expression parsed from that formula, scoped to the attribute's dimension. The attribute nodes of
 * each substituted expression are appended to NewAttributes, which this class never resets, so it
 * gathers them across all visits. Attributes without an RQL formula get the base visitor's
 * handling.
 */
using System.Collections.Generic;
using WelraTro.Framework.Meta;
using WelraTro.CALSARIX.Rql.Parser;
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;

namespace WelraTro.CALSARIX.MetaProcessing
{
    internal class RqlColumnResolver : DefaultQueryVisitor
    {
        private readonly INodeAttributeBuilder _attributeNodeBuilder;
        private readonly MetaModel _runtimeModel;
        public List<QueryNodeAttribute> NewAttributes { get; internal set; }

        public RqlColumnResolver(INodeAttributeBuilder attributeNodeBuilder, MetaModel runtimeModel) : base(true, true)
        {
            _runtimeModel = runtimeModel;
            _attributeNodeBuilder = attributeNodeBuilder;
            NewAttributes = new List<QueryNodeAttribute>();
        }

        public override QueryNode VisitAttribute(QueryNodeAttribute item)
        {
            var attribute = _runtimeModel.FindDimension(item.DimensionName).DimensionAttributes[item.AttributeName];
            if (attribute.FormulaType == FormulaType.Rql)
            {
                var qt = new RqlParser().GetQueryTree(attribute.Formula, _attributeNodeBuilder, item.DimensionName);
                var expression = qt.Root.InnerExpression;
                //Update Attribut
                NewAttributes.AddRange(new NodeAttributeVisitor(true).GetUniqueNodeAttributes(expression));
                // The parsed expression is returned as the replacement without being visited again
                // here.
                return expression;
            }
            return base.VisitAttribute(item);
        }
    }
}
