/*
 * Turns the attribute-to-attribute comparisons in a query condition tree into LinkCondition
 * objects, looked up in a MetaModel. GetConditionParts resets the shared fields and starts the
 * visit. An and/or node walks both of its operands first and then tags the last collected
 * condition with its own operator. Each comparison between two attributes that the model can find
 * adds one condition, and any other comparison adds nothing.
 */
using System.Collections.Generic;
using WelraTro.Framework.Meta;
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;
using WelraTro.Toolkit;

namespace WelraTro.CALSARIX.MetaProcessing
{
    public class ConditionPartVisitor : DefaultQueryVisitor
    {
        private bool _failed;
        /// <summary>
        /// Filled in visit order and reset on each GetConditionParts call, so one instance can
        /// serve only one call at a time.
        /// </summary>
        private List<LinkCondition> _linkConditions;
        private MetaModel _runtimeModel;

        public IEnumerable<LinkCondition> GetConditionParts(QueryNode item, MetaModel model)
        {
            _linkConditions = new List<LinkCondition>();
            _runtimeModel = model;

            _failed = false;
            item.Accept(this);
            if (_failed)
                _linkConditions.Clear();
            return _failed ? null : _linkConditions;
        }

        public override QueryNode VisitAndOrExpression(QueryNodeAndOrExpression item)
        {
            if (item.Left != null)
            {
                item.Left.Accept(this);
            }
            if (item.Right != null)
            {
                item.Right.Accept(this);
            }
            // Example: for 'D.a = E.b OR D.c = E.d', the left operand adds the first condition and
            // the right operand adds the second, which then gets Or. When the right operand is
            // itself an and/or node, the outer node overwrites what the inner node set on that
            // same last condition.
            if (_linkConditions.Count > 0)
            {
                // change logical operator in last condition part because of the 'or'
                _linkConditions[_linkConditions.Count - 1].LogicalOperator = item.Op.EqualsInvariant("OR")
                    ? LogicalOperator.Or
                    : LogicalOperator.And;
            }
            return null;
        }

        public override QueryNode VisitCompareExpression(QueryNodeCompareExpression item)
        {
            if (item.Left is QueryNodeAttribute && item.Right is QueryNodeAttribute)
            {
                var fromAttr = (QueryNodeAttribute) item.Left;
                var toAttr = (QueryNodeAttribute) item.Right;

                DimensionAttribute metaLeftAttr = _runtimeModel.FindAttribute(fromAttr.DimensionName,
                    fromAttr.AttributeName);
                DimensionAttribute metaRightAttr = _runtimeModel.FindAttribute(toAttr.DimensionName,
                    toAttr.AttributeName);
                if (metaLeftAttr != null && metaRightAttr != null)
                {
                    var linkCond = new LinkCondition(metaLeftAttr, metaRightAttr, item.Op);
                    _linkConditions.Add(linkCond);
                }
                else
                {
                    _failed = false;
                }
            }
            else
            {
                _failed = false;
            }

            return null;
        }
    }
}
