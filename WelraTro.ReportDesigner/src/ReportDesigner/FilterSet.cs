/*
 * Collects drill-through filter groups keyed by name. A group is either built from a result
 * attribute as an equality filter on the matching drill source value, or copied from an existing
 * group. The groups are merged into one collection on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using ResultAttribute = WelraTro.Reporting.Report.Definition.ResultAttribute;
using WelraTro.Reporting.Rql;

namespace WelraTro.ReportDesigner
{
    class FilterSet
    {
        readonly Dictionary<string, ExpressionInfoGroup> _dict = new Dictionary<string, ExpressionInfoGroup>();

        /// <summary>
        /// Drops the entry under groupName first. It then adds a one-filter group keyed by the
        /// attribute's unique name unless that key already exists; for a unique name X the
        /// condition becomes "{DrillSource.X}".
        /// </summary>
        internal void Add(string groupName, ResultAttribute ra)
        {
            if (_dict.ContainsKey(groupName))
                _dict.Remove(groupName);
            if (!_dict.ContainsKey(ra.UniqueName))
            {
                var filters = new ExpressionInfoCollection()
                {
                    new ExpressionInfo()
                    {
                        DimensionName = ra.DimensionName,
                        Name = ra.Name,
                        Operator = RqlOperator.Equal,
                        Condition = "{DrillSource." + ra.UniqueName + "}",
                    }
                };
                _dict.Add(ra.UniqueName, new ExpressionInfoGroup(ra.UniqueName, filters));
            }
        }

        internal void Add(ExpressionInfoGroup filter)
        {
            // Stores a clone, so later edits to the caller's group do not change this set; any
            // group with the same name is replaced.
            _dict[filter.Name] = filter.Clone();
        }
        
        internal ExpressionInfoGroupCollection Groups
        {
            get
            {
                var result = new ExpressionInfoGroupCollection();
                foreach(var item in _dict.Values)
                {
                    // Groups that share a name are merged by appending their filters to the first
                    // group added.
                    if(result.Contains(item.Name))
                    {
                        result[item.Name].Filters.AddRange(item.Filters);
                    }
                    else
                    {
                        result.Add(item);
                    }
                }
                return result;
            }
        }
    }
}
