/*
 * Lets any XmlSerializer-compatible object pass through the string-based symmetric encryption of
 * IEncryptionService. The object is written to XML before encrypting, and the decrypted XML is
 * parsed back into T.
 */
using System.IO;
using System.Xml.Serialization;

namespace WelraTro.Security
{
    public static class EncryptionServiceExtensions
    {
        public static string EncryptSymmetrical<T>(this IEncryptionService service, T data)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var stringWriter = new StringWriter())
            {
                serializer.Serialize(stringWriter, data);
                var xml = stringWriter.ToString();
                return service.EncryptSymmetrical(xml);
            }
        }

        public static T DecryptSymmetrical<T>(this IEncryptionService service, string serializedEncryptedData)
        {
            var xml = service.DecryptSymmetrical(serializedEncryptedData);
            var serializer = new XmlSerializer(typeof(T));
            using (TextReader stringReader = new StringReader(xml))
            {
                // T must be the type that was serialized, otherwise Deserialize throws
                // InvalidOperationException.
                return (T)serializer.Deserialize(stringReader);
            }
        }
    }
}
