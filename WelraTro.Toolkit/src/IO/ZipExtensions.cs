/*
 * Loads one entry of a ZipReader archive as an XmlDocument, closing the entry stream once the
 * document is parsed.
 */
using System.IO;
using System.Xml;

namespace WelraTro.Toolkit.IO
{
    public static class ZipExtensions
    {
        public static XmlDocument GetXml(this ZipReader zip, string path)
        {
            var xmlDoc = new XmlDocument();

            using (Stream stream = zip.GetStream(path))
            {
                xmlDoc.Load(stream);
            }

            return xmlDoc;
        }
    }
}
