/*
 * Builds an XmlNamespaceManager from the xmlns:prefix attributes on the document element only, so
 * XPath queries can use the same prefixes. For example, xmlns:soap becomes prefix "soap".
 */
using System.Linq;
using System.Xml;

namespace WelraTro.Toolkit.Xml
{
    public static class XmlExtensions
    {
        public static XmlNamespaceManager GetManager(this XmlDocument document)
        {
            var namespaceManager = new XmlNamespaceManager(document.NameTable);
            // A default xmlns attribute has an empty prefix, so it is not registered; XPath must
            // bind that namespace to a prefix itself. A document with no root element throws here.
            foreach (var attribute in document.DocumentElement.Attributes.OfType<XmlAttribute>().Where(a => a.Prefix == "xmlns"))
            {
                namespaceManager.AddNamespace(attribute.LocalName, attribute.Value);
            }
            return namespaceManager;
        }
    }
}
