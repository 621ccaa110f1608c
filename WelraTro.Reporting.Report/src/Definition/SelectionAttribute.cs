/*
 * An attribute filtered by a condition string, serialized as an XML attribute; ToString renders
 * Name(Condition), e.g. Region(EU).
 */
using System.Xml.Serialization;
using WelraTro.Reporting.Rql;

namespace WelraTro.Reporting.Report.Definition
{
    public sealed class SelectionAttribute : AttributeInfo
    {
        [XmlAttribute]
        public string Condition { get; set; }

        public override string ToString()
        {
            return string.Format("{0}({1})", this.Name, this.Condition);
        }
    }
}
