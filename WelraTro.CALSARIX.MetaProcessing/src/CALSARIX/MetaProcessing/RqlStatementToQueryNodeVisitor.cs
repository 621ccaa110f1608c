/*
 * Turns an RQL statement model into a query tree by acting as its visitor. VisitRqlStatement
 * builds a script whose statement list holds one retrieve query, then has the columns, conditions,
 * filters and parameters accept this visitor, each Visit method returning the matching query node
 * as object. Condition lists go through ConditionListConverter, which calls back into this visitor
 * for each condition. The aggregated flag set at construction decides whether columns and
 * conditions are wrapped in aggregation nodes, and attribute nodes come from the given builder or
 * a new NodeAttributeBuilder.
 */
using System;
using WelraTro.CALSARIX.Shared.Tree;
using WelraTro.Reporting.Rql;
using WelraTro.CALSARIX.Shared;
using System.Linq;

namespace WelraTro.CALSARIX.MetaProcessing
{
    public class RqlStatementToQueryNodeVisitor : IRqlStatementVisitor
    {
        /// <summary>
        /// When true, non-group columns become aggregates, case columns become sums, and conditions
        /// with an aggregate test that aggregate.
        /// </summary>
        private bool _aggregated;
        private readonly INodeAttributeBuilder _attributeBuilder;

        public RqlStatementToQueryNodeVisitor(bool aggregated, INodeAttributeBuilder attributeBuilder = null)
        {
            _aggregated = aggregated;
            if (attributeBuilder == null)
                _attributeBuilder = new NodeAttributeBuilder();
            else
                _attributeBuilder = attributeBuilder;
        }

        public object VisitRqlStatement(RqlStatement item)
        {
            var qt = new QueryTree {Root = new QueryNodeScript(null)};
            var sl = new QueryNodeStatementList();
            qt.Root.InnerExpression = sl;

            var rq = new QueryNodeRetrieveQuery(null, null, null, null, null);
            sl.AddStatement(rq);
            // A limit of zero or less leaves Top unset.
            if(item.Limit > 0)
            {
                rq.SelectSpec.Top = new QueryNodeIntegerConstant(item.Limit);
            }
            rq.RetrieveList = (QueryNodeRetrieveList) item.Columns.Accept(this);
            // A condition list that converts to null passes through the cast, leaving
            // ConditionPart null.
            rq.ConditionPart = (QueryNodePredicateExpression) item.Conditions.Accept(this);
            rq.FilterPart = (QueryNodePredicateExpression) item.Filters.Accept(this);
            rq.Parameters = (QueryNodeParameterCollection) item.Parameters.Accept(this);
            return qt;
        }

        public object VisitRqlColumn(RqlColumn item)
        {
            var attribute = GenerateAttribute(item);

            var alias = new QueryNodeIdentifier(item.Alias);

            // In aggregated mode Group columns stay unwrapped and every other column gets its
            // aggregation; None maps to Count, so a column with no aggregation is counted.
            if (_aggregated && item.Aggregate == RqlAggregation.Group)
            {
                return new QueryNodeRetrieveItem(attribute, alias);
            }
            
            if (_aggregated)
            {
                return new QueryNodeRetrieveItem(new QueryNodeAggregation(GetAggregation(item.Aggregate), attribute), alias);
            }
            
            return new QueryNodeRetrieveItem(attribute, alias);
        }

        public object VisitKpiColumn(KpiColumn item)
        {
            // The attribute must split on '.' into exactly two parts: "X.Y" gives the identifier
            // parts "X" and "Y", while "X" or "X.Y.Z" throws.
            var aKpiId = item.Attribute.Split('.');
            if (aKpiId.Length != 2)
                throw new ApplicationException("Invalid KPI id:" + item.Attribute);
            return new QueryNodeRetrieveItem(new QueryNodeKpiIdentifier(aKpiId[0], aKpiId[1]), new QueryNodeIdentifier(item.Alias));
        }

        public object VisitTreeColumn(TreeColumn item)
        {
            throw new NotImplementedException();
        }

        public object VisitCaseColumn(CaseColumn item)
        {
            var alias = new QueryNodeIdentifier(item.Alias);

            var caseExpression = new QueryNodeCaseExpression(null, null);
            // The single WHEN gives 1 for rows meeting the conditions and ELSE gives 0, so in
            // aggregated mode the SUM counts matching rows: three rows with two matching give 2.
            caseExpression.WhenThenExpressions.Add(new QueryNodeWhenThenExpression((QueryNodePredicateExpression)item.Conditions.Accept(this), new QueryNodeIntegerConstant(1)));
            caseExpression.ElseExpression = new QueryNodeIntegerConstant(0);

            QueryNode expression = caseExpression;

            if (_aggregated)
                expression = new QueryNodeAggregation(AggregationType.Sum, expression);

            return new QueryNodeRetrieveItem(expression, alias);
        }

        public object VisitMultiCaseColumn(MultiCaseColumn item)
        {
            var alias = new QueryNodeIdentifier(item.Alias);
            
            var expression = new QueryNodeCaseExpression(null, null);
            // Each statement becomes one WHEN in list order, its THEN being the statement's
            // expression text as a replaceable constant.
            foreach (var statement in item.Statements)
            {
                expression.WhenThenExpressions.Add(new QueryNodeWhenThenExpression((QueryNodePredicateExpression)statement.Conditions.Accept(this), new QueryNodeReplaceableConstant(statement.Expression)));
            }

            // Null or blank else text leaves the case without an ELSE branch.
            if (!string.IsNullOrWhiteSpace(item.ElseExpression))
                expression.ElseExpression = new QueryNodeReplaceableConstant(item.ElseExpression);

            QueryNode finalExpression = expression;

            if (_aggregated)
                finalExpression = new QueryNodeAggregation(AggregationType.Sum, finalExpression);

            return new QueryNodeRetrieveItem(finalExpression, alias);
        }

        public object VisitExpressionColumn(RqlExpressionColumn item)
        {
            throw new NotImplementedException();
        }

        public object VisitRqlCondition(RqlCondition item)
        {
            QueryNode attributeNode = _attributeBuilder.GetAttributeNode(new QueryNodeDimensionAttribute(item.Dimension, item.Attribute));
            // The aggregate is applied only in aggregated mode and only when one is set, so None
            // never reaches GetAggregation from here.
            if (_aggregated && item.Aggregate != RqlAggregation.None)
                attributeNode = new QueryNodeAggregation(GetAggregation(item.Aggregate), attributeNode);
            
            switch (item.Operator)
            {
                case RqlOperator.In:
                    var rangeExpression = new QueryNodeRangeExpression();
                    // The whole expression text becomes a single range element, so every value
                    // tested must be contained in that one text.
                    rangeExpression.AddElement(new QueryNodeRangeElement(new QueryNodeReplaceableConstant(item.Expression), null));
                    return new QueryNodeInRangeExpression(attributeNode, rangeExpression, false);

                case RqlOperator.Contains:
                case RqlOperator.EndsWith:
                case RqlOperator.NotContains:
                case RqlOperator.BeginsWith:
                    return new QueryNodeStringCompareExpression(attributeNode, new QueryNodeReplaceableConstant(item.Expression), GetStringOperator(item.Operator));

                case RqlOperator.Equal:
                case RqlOperator.GreaterThan:
                case RqlOperator.GreaterThanOrEqual:
                case RqlOperator.LessThan:
                case RqlOperator.LessThanOrEqual:
                case RqlOperator.NotEqual:
                    return new QueryNodeCompareExpression(attributeNode, new QueryNodeReplaceableConstant(item.Expression), GetOperatorAsString(item.Operator));

                default:
                    throw new NotImplementedException("Invalid operator " + item.Operator);
            }
        }

        private StringCompareOperator GetStringOperator(RqlOperator op)
        {
            switch (op)
            {
                case RqlOperator.Contains:
                    return StringCompareOperator.Contains;

                case RqlOperator.EndsWith:
                    return StringCompareOperator.EndsWith;

                case RqlOperator.NotContains:
                    return StringCompareOperator.NotContains;

                case RqlOperator.BeginsWith:
                    return StringCompareOperator.BeginsWith;
                    
                default:
                    throw new NotImplementedException("Invalid string operator " + op);
            }
        }

        private string GetOperatorAsString(RqlOperator op)
        {
            switch (op)
            {
                case RqlOperator.GreaterThanOrEqual:
                    return ">=";
                case RqlOperator.NotEqual:
                    return "!=";
                case RqlOperator.LessThanOrEqual:
                    return "<=";
                case RqlOperator.GreaterThan:
                    return ">";
                case RqlOperator.LessThan:
                    return "<";

                case RqlOperator.Equal:
                    return "=";

                default:
                    throw new NotImplementedException("Invalid string operator " + op);
            }
        }

        public object VisitRqlConditionRaw(RqlConditionRaw item)
        {
            // The raw condition's content is not read; it converts to constant true.
            return QueryNode.GetConstant(true);
        }

        public object VisitRqlFalseCondition(RqlFalseCondition item)
        {
            return QueryNode.GetConstant(false);
        }

        public object VisitRqlTrueCondition(RqlTrueCondition item)
        {
            return QueryNode.GetConstant(true);
        }

        public object VisitRqlConditionList(RqlConditionList item)
        {
            // Validation runs before conversion. A new converter is made per list because it holds
            // parsing state, and passing this gives each condition in the list the same aggregated
            // mode and attribute builder.
            RqlHelper.Validate(item.Conditions);
            var conditionConverter = new ConditionListConverter();
            return conditionConverter.HandleConditionList(item, this);
        }

        public object VisitRqlColumnList(RqlColumnList item)
        {
            var retrieveList = new QueryNodeRetrieveList();            
            retrieveList.AddRange(item.Select(col => (QueryNodeRetrieveItem) col.Accept(this)));
            return retrieveList;
        }

        public object VisitRqlMetaParameter(RqlMetaParameter item)
        {
            // A null or blank formula is replaced by the text '' (two single quotes), so
            // ParameterValue always has text.
            var formula = string.IsNullOrWhiteSpace(item.Formula) ? "''" : item.Formula;
            return new QueryNodeParameter
            {
                ParameterName = new QueryNodeDimensionAttribute(item.DimensionName, item.Name),
                ParameterValue = new QueryNodeReplaceableConstant(formula)
            };
        }

        public object VisitRqlMetaParameterList(RqlMetaParameterList item)
        {
            var retrieveList = new QueryNodeParameterCollection();
            retrieveList.AddRange(item.Select(col => (QueryNodeParameter)col.Accept(this)));
            return retrieveList;
        }

        #region Private methods

        private QueryNode GenerateAttribute(RqlColumn item)
        {
            // Columns of the "KPI" dimension are read as two dot-separated identifier parts, as in
            // VisitKpiColumn; all others go through the attribute builder.
            if (item.Dimension == "KPI")
            {
                var aKpiId = item.Attribute.Split('.');
                if (aKpiId.Length != 2)
                    throw new ApplicationException("Invalid KPI id:" + item.Attribute);
                return new QueryNodeKpiIdentifier(aKpiId[0], aKpiId[1]);
            }

            return _attributeBuilder.GetAttributeNode(new QueryNodeDimensionAttribute(item.Dimension, item.Attribute));
        }

        private AggregationType GetAggregation(RqlAggregation aggregation)
        {
            switch (aggregation)
            {
                case RqlAggregation.None:
                    return AggregationType.Count;
                case RqlAggregation.Sum:
                    return AggregationType.Sum;
                case RqlAggregation.Min:
                    return AggregationType.Min;
                case RqlAggregation.Max:
                    return AggregationType.Max;
                case RqlAggregation.Count:
                    return AggregationType.Count;
                case RqlAggregation.CountDistinct:
                    return AggregationType.DistinctCount;
                case RqlAggregation.Average:
                    return AggregationType.Avg;
                default:
                    // Any other value is rejected, with its enum name upper-cased in the message.
                    throw new ApplicationException("Unknow aggregation type: " +
                                                   Enum.GetName(typeof (RqlAggregation), aggregation).ToUpper());
            }
        }

        #endregion
    }
}
