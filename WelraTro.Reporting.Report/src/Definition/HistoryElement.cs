/*
 * Extends SelectionElement with three XML-attribute settings: Name, BasedOn and the UseOffset
 * flag.
 */
using System.Xml.Serialization;

namespace WelraTro.Reporting.Report.Definition
{
    public class HistoryElement : SelectionElement
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string BasedOn { get; set; }

        [XmlAttribute]
        public bool UseOffset { get; set; }
    }
}
