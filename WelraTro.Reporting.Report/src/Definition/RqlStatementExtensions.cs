/*
 * Turns result attributes into RQL statement columns in order, making KPI ones KPI columns and the
 * rest aggregated columns aliased by their column name.
 */
using System.Collections.Generic;
using WelraTro.Reporting.Rql;

namespace WelraTro.Reporting.Report.Definition
{
    public static class RqlStatementExtensions
    {
        public static void AddColumns(this RqlStatement statement, IEnumerable<ResultAttribute> attributes)
        {
            var aggregatedAdded = false;

            foreach (var attr in attributes)
            {
                RqlSortable sortable;
                if (attr.IsKPI)
                {
                    sortable = new KpiColumn(attr.Name, attr.ColumnName);
                }
                else
                {
                    sortable = new RqlColumn(attr, attr.Aggregation)
                    {
                        Alias = attr.ColumnName,
                        Factor = attr.Factor,
                        All = !aggregatedAdded && attr.All
                    };
                    aggregatedAdded |= attr.All;
                }

                sortable.Sorting = attr.Sorting;
                // Only the function's name is carried over.
                sortable.Function = attr.Function != null ? attr.Function.Name : null;
                statement.Columns.Add(sortable);
            }
        }
    }
}
