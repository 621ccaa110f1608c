/*
 * Parses XML once into one XmlDocument at construction, then removes the attributes and elements
 * that XPath queries select, and returns or saves the changed document. Every strip call edits
 * that same document, so each later XPath runs against what earlier calls left behind. StripNodes
 * accepts both node kinds and returns the XML, while StripElements and StripAttributes keep only
 * their own kind and return nothing.
 */
using System.IO;
using System.Linq;
using System.Xml;

namespace WelraTro.Toolkit.Xml
{
    /// <summary>
    /// Allows removal of given xml nodes
    /// </summary>
    public class XmlTransformer
    {
        private readonly XmlDocument _xmlDocument = new XmlDocument();

        public XmlTransformer(string xml)
        {
            _xmlDocument.LoadXml(xml);
        }

        public XmlTransformer(Stream stream)
        {
            _xmlDocument.Load(stream);
        }

        /// <summary>
        /// Applies each XPath in turn, then returns the resulting XML.
        /// </summary>
        public string StripNodes(params string[] xPaths)
        {
            foreach (var xpath in xPaths)
            {
                // ToList copies the matches before anything is removed, so the removals do not
                // change the set being looped over.
                foreach (XmlNode node in _xmlDocument.SelectNodes(xpath).Cast<XmlNode>().ToList())
                {
                    Remove(node);
                }
            }
            return _xmlDocument.OuterXml;
        }

        public void StripElements(string xPath)
        {
            foreach (XmlElement node in _xmlDocument.SelectNodes(xPath).OfType<XmlElement>().ToList())
            {
                Remove(node);
            }
        }

        public void StripAttributes(string xPath)
        {
            // OfType drops matched elements here, so an XPath that selects elements removes
            // nothing.
            foreach (XmlAttribute node in _xmlDocument.SelectNodes(xPath).OfType<XmlAttribute>().ToList())
            {
                Remove(node);
            }
        }

        /// <summary>
        /// Reads the document as it is now, with every removal made so far.
        /// </summary>
        public string Xml => _xmlDocument.OuterXml;

        public void Save(string fileName)
        {
            _xmlDocument.Save(fileName);
        }

        public void Save(Stream stream)
        {
            _xmlDocument.Save(stream);
        }

        /// <summary>
        /// Only attributes and elements are removed; other node types, such as text and comments,
        /// are left in place.
        /// </summary>
        public static void Remove(XmlNode node)
        {
            if (node is XmlAttribute) Remove((XmlAttribute) node);
            else if (node is XmlElement) Remove((XmlElement) node);
        }

        public static void Remove(XmlElement elem)
        {
            elem.ParentNode.RemoveChild(elem);
        }

        public static void Remove(XmlAttribute attr)
        {
            attr.OwnerElement.Attributes.Remove(attr);
        }
    }
}
