/*
 * Applies an XSLT stylesheet held as text in Xslt to XML read from a stream, text reader or
 * XmlReader. The output is returned in a MemoryStream rewound to 0. Xslt must be set before
 * Transform is called, and the stylesheet is compiled again on every call.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;


namespace WelraTro.Toolkit.Xslt
{
    public class XslRepositoryDataTransformer
    {
        public XslRepositoryDataTransformer()
        {

        }
        public XslRepositoryDataTransformer(string xslt)
        {
            Xslt = xslt;
        }
       
        public string Xslt { get; set; }

        public Stream Transform(Stream dataStream)
        {
            return Transform(XmlReader.Create(dataStream));
        }

        public Stream Transform(TextReader reader)
        {
            return Transform(XmlReader.Create(reader));
        }

        /// <summary>
        /// GetTransformation runs first, so a missing stylesheet throws before any input is read.
        /// Disposing the writer flushes the result into ms, and ms stays open because CloseOutput
        /// defaults to false.
        /// </summary>
        public Stream Transform(XmlReader reader)
        {
            var xslt = GetTransformation(Xslt);
            var ms = new MemoryStream();
            using (var writer = XmlWriter.Create(ms))
            {
                xslt.Transform(reader, writer);
            }
            ms.Position = 0;
            return ms;
        }

        private static XslCompiledTransform GetTransformation(string xslt)
        {
            // Null or empty text throws InvalidOperationException. A stylesheet that does not
            // compile makes Load throw instead.
            if (string.IsNullOrEmpty(xslt))
            {
                throw new InvalidOperationException("Missing transformation template.");
            }

            var styleSheet = XmlReader.Create(new StringReader(xslt));
            var transform = new XslCompiledTransform();
            transform.Load(styleSheet);

            return transform;
        }
    }
}
