/*
 * Helpers on selection elements and their filter groups: adding columns without duplicate column
 * names, filtering columns by grouping and lookup, reading filter attributes and dimensions per
 * group, and inheriting filters, function, factor and columns from a parent element. Filter-group
 * lookups match by group name and take the first match, returning an empty sequence when no group
 * has that name. Most queries are lazy LINQ sequences, evaluated when enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq; 
using WelraTro.Reporting.Rql;

namespace WelraTro.Reporting.Report.Definition
{
    public static class SelectionElementExtensions
    {
        /// <summary>
        /// Returns false and changes nothing when the column name already exists; a negative
        /// position appends, and any other position inserts, throwing if it is past the end.
        /// </summary>
        public static bool TryAdd(this SelectionElement element, ResultAttribute resultAttr, int position = -1)
        {
            if (element.Columns.Any(c => c.ColumnName == resultAttr.ColumnName))
            {
                return false;
            }

            if (position < 0)
            {
                element.Columns.Add(resultAttr);
            }
            else
            {
                element.Columns.Insert(position, resultAttr);
            }

            return true;
        }

        public static IEnumerable<ResultAttribute> FindGroupAttributes(this SelectionElement element)
        {
            return element.Columns.Where(rAttr => rAttr.Aggregation == RqlAggregation.Group);
        }

        public static IEnumerable<ResultAttribute> FindLookupAttributes(this SelectionElement element)
        {
            // Lookup columns returned here must also be grouping columns.
            return element.FindGroupAttributes().Where(rAttr => rAttr.Lookup);
        }

        public static bool HasResultDimension(this SelectionElement element, string dimensionName)
        {
            return element.Columns.Any(c => c.DimensionName == dimensionName);
        }

        /// <summary>
        /// Inherits with overwriting of existing filters.
        /// </summary>
        public static void Inherit(this SelectionElement element, SelectionElement groupElement)
        {
            element.Inherit(groupElement, true);
        }

        public static void Inherit(this SelectionElement element, SelectionElement groupElement, bool overwriteExisting)
        {
            if (groupElement == null)
            {
                return;
            }

            foreach (var filterGroup in groupElement.FilterGroups)
            {
                // Unique names of the element's own filters in the group with the same name, made
                // an array so the check below doesn't run the query again.
                var filterAtts = element.GetFilterAttributes(filterGroup.Name).ToArray();

                // Without overwriting, any shared filter attribute keeps the element's filters;
                // e.g. own Geo.Region against parent Geo.Region and Geo.Country gives
                // KeepExisting, while no overlap gives Add.
                var inherit = overwriteExisting ? ExpressionInheritance.Overwrite :
                    filterGroup.GetFilterAttributes().Any(a => filterAtts.Contains(a)) ?
                        ExpressionInheritance.KeepExisting : ExpressionInheritance.Add;

                element.FilterGroups.Inherit(filterGroup, inherit);
            }

            // Function and factor come from the parent only when the element has none, and are
            // cloned.
            if (element.Function == null && groupElement.Function != null)
            {
                element.Function = groupElement.Function.Clone();
            }

            if (element.FactorAttribute == null && groupElement.FactorAttribute != null)
            {
                element.FactorAttribute = groupElement.FactorAttribute.Clone();
            }

            // Copies go through the deduplicating Add, so a parent column whose name already
            // exists is dropped, except that its non-None sorting replaces the existing one.
            groupElement.Columns.ForEach(rAttr => element.Columns.Add(new ResultAttribute(rAttr)));
        }

        public static IEnumerable<string> GetFilterDimensions(this SelectionElement element)
        {
            return element.FilterGroups.GetAllDimensions();
        }

        public static IEnumerable<string> GetFilterAttributes(this SelectionElement element, string groupName)
        {
            return element.FilterGroups.GetFilterAttributes(groupName);
        }

        public static IEnumerable<string> GetFilterAttributes(this ExpressionInfoGroupCollection groups, string groupName)
        {
            var eig = groups.FirstOrDefault(fg => fg.Name == groupName);
            return eig?.GetFilterAttributes() ?? Enumerable.Empty<string>();
        }

        public static IEnumerable<string> GetFilterAttributes(this ExpressionInfoGroup group)
        {
            return group.Filters.Select(f => f.UniqueName).Distinct();
        }

        public static IEnumerable<string> GetAllDimensions(this ExpressionInfoGroupCollection groups)
        {
            // Names are distinct per group only, so a dimension used in two groups appears twice.
            return groups.SelectMany(g => g.Filters.Select(a => a.DimensionName).Where(d => d != null).Distinct());
        }

        public static IEnumerable<string> GetFilterDimensions(this SelectionElement element, string groupName)
        {
            return element.FilterGroups.GetFilterDimensions(groupName);
        }

        public static IEnumerable<string> GetFilterDimensions(this ExpressionInfoGroupCollection groups, string groupName)
        {
            var eig = groups.FirstOrDefault(fg => fg.Name == groupName);
            return eig?.GetFilterDimensions() ?? Enumerable.Empty<string>();
        }

        public static IEnumerable<string> GetFilterDimensions(this ExpressionInfoGroup group)
        {
            return group.Filters.Select(f => f.DimensionName).Where(d => d != null).Distinct();
        }

        public static void Inherit(this SelectionElement element, string dimensionName, string attrName, string condition)
        {
            element.Inherit(dimensionName, attrName, RqlOperator.Contains, condition);
        }

        /// <summary>
        /// Sets one filter on the group named after the dimension, overwriting what that group
        /// holds; the shorter overload uses Contains.
        /// </summary>
        public static void Inherit(this SelectionElement element, string dimensionName, string attrName, RqlOperator op, string condition)
        {
            var es = new ExpressionInfoCollection {
                new ExpressionInfo{ DimensionName = dimensionName, Name = attrName, Operator = op, Condition = condition }
            };

            element.FilterGroups.Inherit(dimensionName, es, ExpressionInheritance.Overwrite);
        }
    }
}
