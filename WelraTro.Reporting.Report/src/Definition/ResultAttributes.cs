/*
 * A list of result columns kept unique by column name, with lookups by column name and by
 * attribute unique name. Add and AddRange hide the List versions, so the deduplication only holds
 * when they are called through this type.
 */
using System.Collections.Generic;
using System.Linq;
using WelraTro.Toolkit.Collections.Generic;
using WelraTro.Reporting.Rql;

namespace WelraTro.Reporting.Report.Definition
{
    public class ResultAttributes : List<ResultAttribute>
    {
        public ResultAttributes() { }

        public ResultAttributes(IEnumerable<ResultAttribute> attrs)
        {
            AddRange(attrs);
        }

        public IEnumerable<string> Keys
        {
            // Column names of the grouping columns only.
            get { return this.Where(rAttr => rAttr.Aggregation == RqlAggregation.Group).Select(rAttr => rAttr.ColumnName); }
        }

        public IEnumerable<string> Dimensions
        {
            get { return this.Select(rAttr => rAttr.DimensionName).Distinct(); }
        }

        public ResultAttribute this[string columnName]
        {
            get { return this.FirstOrDefault(rAttr => rAttr.ColumnName == columnName); }
        }

        /// <summary>
        /// A duplicate column name is dropped, but its non-None sorting is copied onto the column
        /// already present.
        /// </summary>
        public new void Add(ResultAttribute attr)
        {
            var existing = this[attr.ColumnName];
            if (existing == null)
            {
                base.Add(attr);
            }
            else if (attr.Sorting != RqlSorting.None)
            {
                existing.Sorting = attr.Sorting;
            }
        }

        public void Remove(string uniqueName)
        {
            var index = IndexOf(uniqueName);
            if (index > -1)
            {
                RemoveAt(index);
            }
        }

        public new void AddRange(IEnumerable<ResultAttribute> attrs)
        {
            foreach (var attr in attrs)
            {
                Add(attr);
            }
        }

        /// <summary>
        /// Parses the unique name into an AttributeInfo and compares with Equals; Remove does
        /// nothing when this returns a negative index.
        /// </summary>
        public int IndexOf(string uniqueName)
        {
            var att = AttributeInfo.Parse(uniqueName, false);
            var index = this.IndexOf(rAttr => rAttr.Equals(att));
            return index;
        }
    }
}
