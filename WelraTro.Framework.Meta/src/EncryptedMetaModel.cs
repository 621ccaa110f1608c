/*
 * Holds a model as an encrypted byte blob and rebuilds a MetaModel on demand: Decrypt decrypts
 * Data into a memory stream, deserializes that stream as XML and logs how long it took.
 */
namespace WelraTro.Framework.Meta
{
    using System.Diagnostics;
    using System.IO;
    using System.Xml.Serialization;

    public sealed class EncryptedMetaModel : MetaModel
    {
        public byte[] Data { get; set; }

        public override bool IsEncrypted
        {
            get { return true; }
        }

        public override MetaModel Decrypt(string decryptionKey)
        {
            var stopWatch = Stopwatch.StartNew();

            using (var stream = new MemoryStream(this.Data))
            using (var deStream = new MemoryStream())
            {
                Toolkit.Crypto.Decrypt(stream, deStream, decryptionKey);
                // Rewind after decryption has written to the stream, otherwise deserialization
                // would start reading at its end.
                deStream.Position = 0;
                var metaModel = Toolkit.XmlUtils.Deserialize<MetaModel>(deStream);
                Toolkit.Logger.Performance.LogVerbose("Decrypted model in " + Toolkit.StringUtils.ToString(stopWatch));
                return metaModel;
            }
        }
    }
}
