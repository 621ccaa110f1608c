/*
 * Parses XML text or a stream into an XDocument through an XmlReader that has no resolver and
 * skips DTDs rather than rejecting them.
 */
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace WelraTro.Toolkit.Xml
{
    public static class XDocumentParser
    {
        public static XDocument Parse(string text)
        {
            using (var tr = new StringReader(text))
            using (var reader = XmlReader.Create(tr, GetSafeXmlReaderSetings()))
            {
                return XDocument.Load(reader);
            }
        }
        
        /// <summary>
        /// Disposing the StreamReader also closes the caller's stream. The StreamReader decides the
        /// text encoding from a byte order mark, or uses UTF-8 when there is none.
        /// </summary>
        public static XDocument Load(Stream stream)
        {
            using (var tr = new StreamReader(stream))
            using (var reader = XmlReader.Create(tr, GetSafeXmlReaderSetings()))
            {
                return XDocument.Load(reader);
            }
        }

        private static XmlReaderSettings GetSafeXmlReaderSetings()
        {
            return new XmlReaderSettings
            {
                XmlResolver = null, // protect agains XXE vulnerability
                DtdProcessing = DtdProcessing.Ignore
            };
        }
    }
}
