/*
 * Describes a parameter tied to a dimension attribute: its name, display text, attribute, data
 * type, parameter type, default and prompt, all written as XML attributes. MetaInfo keeps a list
 * of these, and Merge replaces that list whenever the merged instance carries modules.
 */
using WelraTro.Reporting.Report.Definition;
using System.Xml.Serialization;

namespace WelraTro.ReportDesigner.Shared.ViewModels.Windows
{
    public class MetaParameterInfo
    {
        [XmlAttribute]
        public string DimensionName { get; set; }
        [XmlAttribute]
        public string ParameterName { get; set; }
        [XmlAttribute]
        public string DisplayText { get; set; }
        [XmlAttribute]
        public string Attribute { get; set; }
        [XmlAttribute]
        public string DataType { get; set; }
        [XmlAttribute]
        public ParameterType ParameterType { get; set; }
        [XmlAttribute]
        public string Default { get; set; }
        [XmlAttribute]
        public string Prompt { get; set; }

    }
}
