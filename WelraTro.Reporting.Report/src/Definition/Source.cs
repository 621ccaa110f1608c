/*
 * A named source with an optional filter and a list of columns, mapped to XML with the columns as
 * Column elements; Columns stays null until set.
 */
using System.Xml.Serialization;
using WelraTro.Toolkit;
using WelraTro.Reporting.Rql;

namespace WelraTro.Reporting.Report.Definition
{
    public class Source : ISourceColumnsFilter
    {
        public Source() : this(null, null)
        { }

        public Source(string name) : this(name, null)
        { }

        public Source(string name, string filter)
        {
            Name = name;
            Filter = filter;
        }

        [XmlArray, XmlArrayItem(ElementName = "Column")]
        public SourceColumn[] Columns { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Filter { get; set; }
    }
}
