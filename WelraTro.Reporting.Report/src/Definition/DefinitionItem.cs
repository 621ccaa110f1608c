/*
 * Describes one placed item of a report definition. Its position and size live in an ItemBounds
 * object that Type, Row, Column and Size forward to. Its content is a list of mixed elements
 * (selections, parameters, references) plus drill-to targets, parameter groups, storage mappings
 * and an optional history element. The typed views over Elements filter by kind on each read, so
 * they follow the current list. The copy constructor copies the collections through their CopyFrom
 * methods and can shift the copy by a row and column offset.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using WelraTro.Reporting.Report;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Collections.Generic;


namespace WelraTro.Reporting.Report.Definition
{
    public class DefinitionItem : INamedObject, IBoundable
    {
        /// <summary>
        /// A fresh value on every construction, copies included; with no setter it is not
        /// serialized, so Name changes after each load.
        /// </summary>
        public Guid Id { get; } = Guid.NewGuid();

        private bool _expand;

        /// <summary>
        /// Starts with a new ItemBounds, so the forwarding attribute properties have an object to
        /// write into while XmlSerializer reads.
        /// </summary>
        public DefinitionItem() : this(new ItemBounds())
        {
        }

        [XmlAttribute]
        [DefaultValue(true)]
        public bool Drilldown { get; set; } = true;

        [XmlArrayItem("DrillTo")]
        public DrillToItemCollection DrillTos { get; set; } = new DrillToItemCollection();

        [XmlArrayItem("ParameterGroup")]
        public MetaParameterItemGroupCollection MetaParameters { get; set; } = new MetaParameterItemGroupCollection();

        public StorageMapping Storage { get; set; } = new StorageMapping();


        public DefinitionItem(ItemBounds bounds)
        {
            Bounds = bounds;
        }

        public DefinitionItem(DefinitionItem diSource) : this(diSource, 0, 0)
        {
        }

        /// <summary>
        /// Field initialisers run first, so CopyFrom fills empty collections; HistoryElement is
        /// assigned, so copy and source share one object.
        /// </summary>
        public DefinitionItem(DefinitionItem diSource, int deltaRow, int deltaCol)
        {
            Elements.CopyFrom(diSource.Elements);
            DrillTos.CopyFrom(diSource.DrillTos);
            Storage.CopyFrom(diSource.Storage);
            MetaParameters.CopyFrom(diSource.MetaParameters);
            if (diSource.HistoryElement != null)
                HistoryElement = diSource.HistoryElement;

            DataReference = diSource.DataReference;
            Bounds = new ItemBounds(diSource.Bounds);
            Drilldown = diSource.Drilldown;
            // Set through the field so the already copied column aggregations are not rewritten by
            // the Expand setter.
            _expand = diSource.Expand;
            Formula = diSource.Formula;
            Limit = diSource.Limit;
            DefaultMeasure = diSource.DefaultMeasure;

            // Only the item, its reference elements and its reference storage mappings go through
            // ItemBounds.Move; other elements and mappings keep their positions, and a zero offset
            // skips the move.
            if (deltaRow != 0 || deltaCol != 0)
            {
                ItemBounds.Move(this, deltaRow, deltaCol);
                foreach (var refElement in References)
                {
                    ItemBounds.Move(refElement, deltaRow, deltaCol);
                }
                foreach (var refMapping in Storage.Mappings.OfType<ReferenceAttributeMapping>())
                {
                    ItemBounds.Move(refMapping, deltaRow, deltaCol);
                }
            }
        }

        [XmlIgnore]
        public int Index { get; set; }

        [XmlIgnore]
        public ItemBounds Bounds { get; set; }

        public string Name => Id.ToString();

        /// <summary>
        /// Serialized as attributes but stored in Bounds, so reads and writes go to whatever Bounds
        /// object is current.
        /// </summary>
        [XmlAttribute]
        public DefinitionItemType Type
        {
            get => Bounds.Type;
            set => Bounds.Type = value;
        }

        [XmlAttribute]
        [DefaultValue(0)]
        public int Row
        {
            get => Bounds.Row;
            set => Bounds.Row = value;
        }

        [XmlAttribute]
        [DefaultValue(0)]
        public int Column
        {
            get => Bounds.Column;
            set => Bounds.Column = value;
        }

        [XmlAttribute]
        [DefaultValue(1)]
        public int Size
        {
            get => Bounds.Size;
            set => Bounds.Size = value;
        }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool Expand
        {
            get => _expand;
            set
            {
                // Columns aggregated as None or Group become Group when expanding and None
                // otherwise, while other aggregations are left alone. When XmlSerializer sets this
                // attribute, the elements are not read yet, so only _expand changes.
                _expand = value;
                foreach (var selem in SelectionElements)
                {
                    foreach (var attribute in selem.Columns)
                    {
                        if (attribute.Aggregation == RqlAggregation.None || attribute.Aggregation == RqlAggregation.Group)
                            attribute.Aggregation = value ? RqlAggregation.Group : RqlAggregation.None;
                    }
                }
            }
        }

        public DefinitionElementCollection Elements { get; set; } = new DefinitionElementCollection();

        public string Formula { get; set; }

        [XmlAttribute]
        [DefaultValue(0)]
        public int Limit { get; set; }

        [XmlAttribute]
        public string DefaultMeasure { get; set; }

        public bool HasStorage => Storage != null && Storage.Mappings.Count > 0;

        public bool HasSelections => SelectionElements.Any(i => !i.IsEmpty);

        public bool HasParameters
        {
            get
            {
                // Only the first parameter element is checked; a later one with a name does not
                // count.
                var parameterElement = ParameterElements.FirstOrDefault();
                return parameterElement != null && !string.IsNullOrEmpty(parameterElement.Parameter);
            }
        }
        public bool HasReferences => Elements.OfType<ReferenceElement>().Any();

        public bool IsEmpty
        {
            get
            {
                // Any storage mapping makes the item non-empty. Otherwise an item whose only
                // elements are references counts as empty, because All over zero selection
                // elements is true.
                if (HasStorage)
                    return false;

                return Elements.Count <= 0 || SelectionElements.All(elem => string.IsNullOrEmpty(elem.Function?.Name) && elem.FilterGroups.Count <= 0);
            }
        }

        public System.Collections.Generic.IEnumerable<ReferenceElement> References => Elements.OfType<ReferenceElement>();

        public System.Collections.Generic.IEnumerable<ParameterElement> ParameterElements => Elements.OfType<ParameterElement>();

        public System.Collections.Generic.IEnumerable<SelectionElement> SelectionElements => Elements.OfType<SelectionElement>();

        public System.Collections.Generic.IEnumerable<ResultAttribute> Attributes => SelectionElements.SelectMany(elem => elem.Columns);

        [XmlIgnore]
        public SelectionElement SelectionElement
        {
            get
            {
                // Returns the first selection element, or adds a new empty one to Elements, so
                // even reading this can change the item.
                foreach (var sElement in SelectionElements)
                {
                    return sElement;
                }

                var elem = new SelectionElement();
                Elements.Add(elem);
                return elem;
            }
            set
            {
                // Replaces every element, references and parameters included, with the given one.
                Elements.Clear();
                Elements.Add(value);
            }
        }

        public HistoryElement HistoryElement { get; set; }

        [XmlAttribute]
        public string DataReference { get; set; }

        [XmlIgnore]
        public FunctionItem Function => SelectionElements.Select(se => se.Function).FirstOrDefault();

        /// <summary>
        /// Flattens every filter of every filter group of all selection elements, keeping one
        /// attribute per UniqueName.
        /// </summary>
        public System.Collections.Generic.IEnumerable<AttributeInfo> FilterAttributes =>
            SelectionElements
            .SelectMany(element => element.FilterGroups, (element, filterGroup) => new { element, filterGroup })
            .SelectMany(a => a.filterGroup.Filters, (a, filter) => filter)
            .Distinct(ai => ai.UniqueName);

        public void RemoveAttributes(System.Collections.Generic.IReadOnlyCollection<string> attrNames)
        {
            // An empty name list returns at once; otherwise matching columns and filters are
            // dropped from every selection element.
            if (!attrNames.Any())
                return;

            foreach (var elem in SelectionElements)
            {
                elem.Columns.RemoveAll(c => attrNames.Contains(c.UniqueName));

                foreach (var grp in elem.FilterGroups)
                    grp.Filters.RemoveAll(f => attrNames.Contains(f.UniqueName));
            }
        }

        public void Dispose()
        {
            // The collections themselves stay in place; only their elements and the bounds are
            // disposed, and the two strings are cleared.
            foreach (var elem in Elements)
                elem.Dispose();

            Bounds?.Dispose();
            DefaultMeasure = null;
            Formula = null;
        }

        public override string ToString()
        {
            // Bounds text, a space and newline, then the elements' text.
            return Bounds?.ToString() + " \n" + Elements?.ToString();
        }
    }
}
