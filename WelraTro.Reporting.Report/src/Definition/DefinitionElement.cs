/*
 * Abstract base of definition elements; the XmlInclude attributes let XmlSerializer write and read
 * the listed subclasses through this base type.
 */
using System.Xml.Serialization;

namespace WelraTro.Reporting.Report.Definition
{
    [XmlInclude(typeof(ParameterElement))]
    [XmlInclude(typeof(ReferenceElement))]
    [XmlInclude(typeof(SelectionElement))]
    [XmlInclude(typeof(ExpressionTreeElement))]
    public abstract class DefinitionElement
    {
        public abstract DefinitionElement Clone();

        public abstract void Dispose();
    }
}
