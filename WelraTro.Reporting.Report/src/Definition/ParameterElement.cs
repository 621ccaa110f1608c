/*
 * A definition element that refers to a parameter by its name string.
 */
using System.Xml.Serialization;

namespace WelraTro.Reporting.Report.Definition
{
    public class ParameterElement : DefinitionElement
    {
        public ParameterElement()
        {
        }

        public ParameterElement(string parameterName)
        {
            Parameter = parameterName;
        }

        [XmlAttribute]
        public string Parameter { get; set; }

        public override string ToString()
        {
            return string.Format("Par {0}", Parameter);
        }

        /// <summary>
        /// The copy holds the same name. Dispose only sets it to null, and ToString shows it after
        /// "Par ".
        /// </summary>
        public override DefinitionElement Clone()
        {
            return new ParameterElement(Parameter);
        }

        public override void Dispose()
        {
            Parameter = null;
        }
    }
}
