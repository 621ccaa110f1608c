/*
 * A source column whose name is the XML element text, with an optional alias; Index starts at -1,
 * matching DefaultValue, so an unchanged index is left out of the XML.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using WelraTro.Toolkit;

namespace WelraTro.Reporting.Report.Definition
{
    public class SourceColumn : IAliasedObject, INamedObject
    {
        public SourceColumn() : this(null)
        { }

        public SourceColumn(string name)
        {
            Name = name;
            Index = -1;
        }

        [XmlText]
        public string Name { get; set; }

        [XmlAttribute]
        public string Alias { get; set; }

        [XmlAttribute, DefaultValue(-1)]
        public int Index { get; set; }
    }
}
