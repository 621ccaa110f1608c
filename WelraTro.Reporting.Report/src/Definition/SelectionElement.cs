/*
 * Holds the selection part of a report definition: filter groups, selected dimensions, result
 * columns, an optional function and factor attribute, and node references. The node references
 * live on the filter-group collection and are exposed through a property. An element can be built
 * from a single filter condition, deep-copied from another element, or emptied through Dispose.
 * ToString gives a readable SELECT form of the conditions and column names.
 */
using WelraTro.Reporting.Rql;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace WelraTro.Reporting.Report.Definition
{
    public class SelectionElement : DefinitionElement
    {
        [XmlArrayItem("FilterGroup")]
        public ExpressionInfoGroupCollection FilterGroups { get; set; } = new ExpressionInfoGroupCollection();

        public SelectionDimensionCollection Dimensions { get; } = new SelectionDimensionCollection();

        public ResultAttributes Columns { get; } = new ResultAttributes();

        public SelectionElement() { }

        /// <summary>
        /// Deep copy used by Clone: filter groups, function, factor attribute, columns and node
        /// references are each cloned into the new element.
        /// </summary>
        public SelectionElement(SelectionElement groupElement)
        {
            if (groupElement == null)
            {
                throw new ArgumentNullException(nameof(groupElement));
            }

            if (groupElement.FilterGroups != null)
            {
                var sc = groupElement.FilterGroups.Clone();
                FilterGroups.AddRange(sc);
            }
            if (groupElement.Function != null)
            {
                Function = groupElement.Function.Clone();
            }
            if (groupElement.FactorAttribute != null)
            {
                FactorAttribute = groupElement.FactorAttribute.Clone();
            }

            foreach (var c in groupElement.Columns)
            {
                Columns.Add(c.Clone());
            }

            foreach (var c in groupElement.NodeReferences)
            {
                NodeReferences.Add(c.Clone());
            }
        }

        public SelectionElement(string dimension, string attribute, string condition) :
            this(dimension, attribute, RqlOperator.Contains, condition)
        { }

        /// <summary>
        /// Creates one filter group named after the dimension, holding a single expression; the
        /// shorter overload uses the Contains operator.
        /// </summary>
        public SelectionElement(string dimension, string attribute, RqlOperator op, string condition)
        {
            var es = new ExpressionInfoCollection {
                new ExpressionInfo{
                    DimensionName = dimension,
                    Name = attribute,
                    Operator = op,
                    Condition = condition
                }
            };
            var efs = new ExpressionInfoGroup(dimension);
            efs.Filters.AddRange(es);
            FilterGroups.Add(efs);
        }

        public FunctionItem Function { get; set; }

        public AttributeInfo FactorAttribute { get; set; }

        /// <summary>
        /// Reads and writes the list held by FilterGroups, so replacing FilterGroups also replaces
        /// the node references seen here.
        /// </summary>
        [XmlElement("NodeReference")]
        public List<NodeReference> NodeReferences
        {
            get { return FilterGroups.NodeReferences; }
            set { FilterGroups.NodeReferences = value; }
        }

        [XmlIgnore]
        public bool LookupDriven
        {
            // Reports only the first column's Lookup flag, and false when there are no columns;
            // the setter applies the value to every column.
            get
            {
                return Columns.Count > 0 && Columns[0].Lookup;
            }
            set
            {
                foreach (var c in Columns)
                {
                    c.Lookup = value;
                }
            }
        }

        public bool IsEmpty
        {
            // Dimensions and FactorAttribute are not taken into account.
            get
            {
                return Function == null && FilterGroups.Count == 0 &&
                    !NodeReferences.Any() && Columns.Count == 0;
            }
        }

        public override DefinitionElement Clone()
        {
            return new SelectionElement(this);
        }

        public override void Dispose()
        {
            FilterGroups.Clear();
            Dimensions.Clear();
            Columns.Clear();
            Function = null;
            NodeReferences.Clear();
        }

        public override string ToString()
        {
            // The output is SELECT {, the indented conditions and }, then one column name per
            // line.
            var b = new StringBuilder("SELECT {\n");
            b.Append("   " + FilterGroups.GetConditions() + "\n}");

            foreach (var col in Columns)
            {
                b.Append("\n" + col.ColumnName);
            }

            return b.ToString();
        }
    }
}
