/*
 * Places one named data source on a sheet from a start cell address, with an offset and optional
 * row and column limits and an optional attached layout. Settings are serialized as XML
 * attributes.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace WelraTro.Reporting.Report.Definition
{
    public class Mapping
    {
        /// <summary>
        /// Both other constructors delegate to the three-argument one, so every new Mapping starts
        /// with the -1 limits.
        /// </summary>
        public Mapping() : this(null, null, 0) { }

        public Mapping(LayoutDefinition layout) : this(null, null, 0)
        {
            LayoutDefinition = layout;
        }

        /// <summary>
        /// MaxCols and MaxRows start at -1 to match their DefaultValue. XmlSerializer omits an
        /// attribute equal to its default and, on read, leaves the property at its constructor
        /// value, so the two must agree.
        /// </summary>
        public Mapping(string sourceName, string startCellAddress, int offset)
        {
            Source = sourceName;
            StartCell = startCellAddress;
            Offset = offset;
            MaxCols = -1;
            MaxRows = -1;
        }

        [XmlAttribute]
        public string Section { get; set; }

        [XmlAttribute]
        public string Source { get; set; }

        [XmlAttribute]
        public string DataSource { get; set; }
    
        [XmlAttribute]
        public string Filter { get; set; }

        [XmlAttribute]
        public string StartCell { get; set; }

        [XmlAttribute]
        [DefaultValue(0)]
        public int LeafLevel { get; set; }

        [XmlAttribute]
        [DefaultValue(0)]
        public int Offset { get; set; }

        [XmlAttribute]
        [DefaultValue(-1)]
        public int MaxCols { get; set; }

        [XmlAttribute]
        [DefaultValue(-1)]
        public int MaxRows { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool ExpandCols { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool ExpandRows { get; set; }

        public LayoutDefinition LayoutDefinition { get; set; }

        /// <summary>
        /// True whenever a layout object is attached, even an empty one.
        /// </summary>
        public bool HasLayout
        {
            get { return LayoutDefinition != null; }
        }
    }
}
