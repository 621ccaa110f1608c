/*
 * A StringWriter whose reported Encoding can be chosen at construction, offering each base
 * constructor both with and without an encoding. The text is still held in a StringBuilder; only
 * the Encoding property changes, which matters to consumers such as XmlWriter that write this
 * value into the XML declaration.
 */
using System.IO;
using System.Text;

namespace WelraTro.Toolkit.IO
{
    public class StringWriterWithEncoding : StringWriter
    {
        private readonly Encoding encoding;

        public StringWriterWithEncoding()
        {
            
        }

        public StringWriterWithEncoding(System.IFormatProvider formatProvider)
            : base(formatProvider)
        {
            
        }

        public StringWriterWithEncoding(StringBuilder sb)
            : base(sb)
        {
            
        }

        public StringWriterWithEncoding(StringBuilder sb, System.IFormatProvider formatProvider)
            : base(sb, formatProvider)
        {
            
        }

        public StringWriterWithEncoding(Encoding newEncoding)
        {
            encoding = newEncoding;
        }

        public StringWriterWithEncoding(System.IFormatProvider formatProvider, Encoding newEncoding)
            : base(formatProvider)
        {
            encoding = newEncoding;
        }

        public StringWriterWithEncoding(StringBuilder sb, System.IFormatProvider formatProvider, Encoding newEncoding)
            : base(sb, formatProvider)
        {
            encoding = newEncoding;
        }

        public StringWriterWithEncoding(StringBuilder sb, Encoding newEncoding)
            : base(sb)
        {
            encoding = newEncoding;
        }

        public override Encoding Encoding
        {
            get
            {
                // Falls back to the base encoding, UTF-16 for StringWriter, when no encoding or
                // null was passed.
                return encoding ?? base.Encoding;
            }
        }
    }
}
