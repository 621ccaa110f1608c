/*
 * Extension methods that fill an RqlStatement. Each one appends columns (groupings, attributes,
 * summed measures, KPIs), conditions or link-all dimensions to the statement's lists in the order
 * it is called, so the call order decides the rendered order. The group overload of AddConditions
 * sends each group's expressions into Conditions or Filters. It then uses Combine to wrap the
 * entries just added in parentheses and join them to earlier entries with AND.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelraTro.Toolkit;

namespace WelraTro.Reporting.Rql
{
    public static class RqlStatementExtensions
    {
        /// <summary>
        /// Alias of the Count column that AddMeasures appends after all the Sum columns.
        /// </summary>
        private const string TransCount = "SOLRODORTransCount";

        #region Columns

        public static RqlColumn AddGrouping(this Rql.RqlStatement statement, AttributeInfo grouping, RqlSorting sorting = RqlSorting.None)
        {
            var newColumn = new RqlColumn(grouping, RqlAggregation.Group) { Sorting = sorting };
            statement.Columns.Add(newColumn);

            return newColumn;
        }

        public static RqlColumn AddGrouping(this Rql.RqlStatement statement, string dimension, string attribute, RqlSorting sorting = RqlSorting.None, string alias = null)
        {
            var newColumn = new RqlColumn(dimension, attribute, RqlAggregation.Group) { Alias = alias, Sorting = sorting };
            statement.Columns.Add(newColumn);

            return newColumn;
        }

        public static RqlColumn AddAttribute(this Rql.RqlStatement statement, string dimension, string attribute, RqlSorting sorting)
        {
            var newColumn = new Rql.RqlColumn(dimension, attribute) { Sorting = sorting };
            statement.Columns.Add(newColumn);

            return newColumn;
        }

        #endregion Columns

        #region Groupings

        public static void AddGroupings(this Rql.RqlStatement statement, IEnumerable<AttributeInfo> groupings)
        {
            foreach (AttributeInfo grouping in groupings)
            {
                statement.AddGrouping(grouping);
            }
        }

        #endregion Groupings

        #region Measures

        /// <summary>
        /// Adds a Sum column for each measure, then one Count column on the first measure aliased
        /// SOLRODORTransCount. With no measures, nothing is added.
        /// </summary>
        public static void AddMeasures(this RqlStatement statement, IEnumerable<AttributeInfo> measures)
        {
            AttributeInfo firstAttribute = null;
            foreach (AttributeInfo m in measures)
            {
                if (firstAttribute == null)
                {
                    firstAttribute = m;
                }

                statement.Columns.Add(new RqlColumn(m, RqlAggregation.Sum));
            }

            if (firstAttribute != null)
            {
                var newColumn = new RqlColumn(firstAttribute, RqlAggregation.Count)
                {
                    Alias = TransCount,
                };
                statement.Columns.Add(newColumn);
            }
        }

        #endregion Measures

        #region Kpi

        /// <summary>
        /// Each KPI becomes a KpiColumn built from its Name and Alias, appended in input order; no
        /// sorting is set here.
        /// </summary>
        public static void AddKpIs(this RqlStatement statement, IEnumerable<AttributeInfo> kpis)
        {
            foreach (AttributeInfo kpi in kpis)
            {
                statement.Columns.Add(new KpiColumn(kpi.Name, kpi.Alias));
            }
        }

        #endregion Kpi

        public static void AddCondition(this RqlStatement statement, string dimension, string attribute, string condition, RqlOperator op = RqlOperator.In)
        {
            var newCondition = new RqlCondition(dimension, attribute, op, condition);
            statement.Conditions.Add(newCondition);
        }

        public static void AddCondition(this RqlStatement statement, string dimension, string attribute, IEnumerable<string> values)
        {
            // The values are merged into one expression by RqlHelper.MakeCondition and always used
            // with the In operator.
            var condition = RqlHelper.MakeCondition(values.ToArray());

            var newCondition = new RqlCondition(dimension, attribute, RqlOperator.In, condition);
            statement.Conditions.Add(newCondition);
        }

        public static void AddLinkAll(this RqlStatement statement, string dimensionName)
        {
            var newDimension = new RqlDimension(dimensionName, true);
            statement.LinkAll.Add(newDimension);
        }

        /// <summary>
        /// A null filterGroupName takes every group; otherwise only groups whose Name matches
        /// exactly, so an unknown name adds nothing.
        /// </summary>
        public static void AddConditions(this Rql.RqlStatement statement, IEnumerable<ExpressionInfoGroup> groups, IStringReplacer replacer = null, string filterGroupName = null)
        {
            foreach (var group in groups)
            {
                if (filterGroupName == null || group.Name == filterGroupName)
                {
                    // The counts taken before adding mark where this group's entries start in each
                    // list. Only a list that actually grew is wrapped, so a group whose
                    // expressions all went to Filters leaves Conditions untouched.
                    int cond = statement.Conditions.Count;
                    int filt = statement.Filters.Count;
                    statement.AddConditions(group.Filters, replacer);
                    if (statement.Conditions.Count > cond)
                    {
                        Combine(cond, statement.Conditions);
                    }
                    if (statement.Filters.Count > filt)
                    {
                        Combine(filt, statement.Filters);
                    }
                }
            }
        }

        /// <summary>
        /// After Validate, the whole collection goes into one list. It goes to Conditions if every
        /// expression has Group or None aggregation, otherwise to Filters. One Sum expression
        /// therefore sends all of them to Filters, and an empty collection picks Conditions because
        /// All is true on no items.
        /// </summary>
        public static void AddConditions(this RqlStatement statement, ExpressionInfoCollection expressions, IStringReplacer replacer = null)
        {
            expressions.Validate();

            var conds = expressions.All(f => f.Aggregation == RqlAggregation.Group || f.Aggregation == RqlAggregation.None)
                          ? statement.Conditions
                          : statement.Filters;

            foreach (var exp in expressions)
            {
                conds.AddConditions(exp, replacer);
            }
        }

        public static void AddConditions(this RqlConditionList conds, ExpressionInfo filter, IStringReplacer replacer = null)
        {
            // The condition keeps the filter's own aggregation; the replacer, when given, rewrites
            // only the Expression text after the condition is built.
            var condition = new RqlCondition(filter, filter.Aggregation);
            if (replacer != null)
            {
                condition.Expression = replacer.Replace(condition.Expression);
            }
            conds.Add(condition);
        }

        /// <summary>
        /// Wraps every entry from index to the end of the list in parentheses. When entries already
        /// come before index, an AND marker with Operator None goes in first; the visitor writes it
        /// as just "AND ". Example: 2 earlier conditions and 2 new ones give index 2, the AND
        /// marker at 2, the left parenthesis at 3, the new entries at 4 and 5, and the right
        /// parenthesis appended at 6. With index 0 only the parentheses are added.
        /// </summary>
        private static void Combine(int index, RqlConditionList conds)
        {
            if (index > 0)
            {
                conds.Insert(index++, new RqlCondition { LogicalOperator = RqlLogicalOperator.And, Operator = RqlOperator.None });
            }
            conds.Insert(index, new RqlCondition(RqlParenthesis.Left));
            conds.Add(new RqlCondition(RqlParenthesis.Right));
        }
    }
}
