/*
 * Rewrites tree selections in a query tree in place. ReplaceTreeExpressions stores the attribute
 * builder before walking the node, so it must be the entry point. VisitNotExpression replaces a
 * tree expression found directly inside a NOT with an AND of two tests: the level attribute equals
 * the level value, and the tree's DescendantLevel lies between the from and to levels. Other NOT
 * expressions and all other nodes get the base visitor's handling.
 */
using System.Globalization;
using WelraTro.CALSARIX.Rql.RqlGenerator;
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;
using WelraTro.Toolkit;

namespace WelraTro.CALSARIX.MetaProcessing
{
    public class TreeExpressionVisitor : DefaultQueryVisitor
    {
        private INodeAttributeBuilder _attributeNodeBuilder;

        public void ReplaceTreeExpressions(QueryNode node,INodeAttributeBuilder attributeNodeBuilder)
        {
            _attributeNodeBuilder = attributeNodeBuilder;
            node.Accept(this);
        }

        public override QueryNode VisitNotExpression(QueryNodeNotExpression item)
        {
            var expression = item.InnerExpression as QueryNodeTreeExpression;
            if (expression == null)
                return base.VisitNotExpression(item);

            var tree = expression.TreeName;
            var treeExpression = new QueryNodeCompareExpression(_attributeNodeBuilder.GetAttributeNode(expression.LevelAttribute), expression.LevelValue, "=");
            
            // Absolute levels are used as given, while relative bounds widen to 1 and 99; an
            // absolute from level 2 with a relative to level gives BETWEEN 2 AND 99.
            var levelFrom = expression.LevelFrom.LevelType == LevelType.Absolute
                ? expression.LevelFrom.Level
                : 1;
            
            var levelTo = expression.LevelTo.LevelType == LevelType.Absolute
                ? expression.LevelTo.Level
                : 99;

            var betweenExpression = new QueryNodeBetweenExpression(_attributeNodeBuilder.GetAttributeNode(new QueryNodeDimensionAttribute(tree, new QueryNodeIdentifier("DescendantLevel"))),
                new QueryNodeIntegerConstant(levelFrom.ToString(CultureInfo.InvariantCulture)), new QueryNodeIntegerConstant(levelTo.ToString(CultureInfo.InvariantCulture)), false);

            var treeSelection = new QueryNodeAndOrExpression(treeExpression, betweenExpression, "AND");
            // The RQL text is built inside a lambda handed to the logger.
            Logger.Rql.LogVerbose(() => new RqlVisitor().GetRql(treeSelection));
            item.InnerExpression = treeSelection;
            return null;
        }
    }
}
