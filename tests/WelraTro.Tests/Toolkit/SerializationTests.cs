/*
 * Round-trip tests for toolkit serialization helpers. They cover XML for an object holding a
 * SerializableDictionary, password-based string encryption with and without compression, and the
 * GZip/Base64 and stream compression pairs.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using WelraTro.Toolkit;
using WelraTro.Toolkit.IO;
using Xunit;

namespace WelraTro.Tests.Toolkit
{
    public class SerializationTests
    {
        public class Holder
        {
            public string Title { get; set; }
            public SerializableDictionary<string, int> Counts { get; set; } = new SerializableDictionary<string, int>();
        }

        [Fact]
        public void XmlRoundTripKeepsDictionary()
        {
            var holder = new Holder { Title = "t" };
            holder.Counts.Add("a", 1);
            holder.Counts.Add("b", 2);

            var copy = XmlUtils.DeserializeFromString<Holder>(XmlUtils.SerializeToString(holder));

            Assert.Equal("t", copy.Title);
            Assert.Equal(2, copy.Counts["b"]);
            // The count shows that the deserialized dictionary holds exactly the two added entries
            // and nothing else.
            Assert.Equal(2, copy.Counts.Count);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CryptoRoundTripAndWrongPasswordRefused(bool compress)
        {
            string cipher = Crypto.Encrypt("secret text", "pw", compress);
            Assert.Equal("secret text", Crypto.Decrypt(cipher, "pw"));
            // Decrypting with a different password throws a CryptographicException or a subclass
            // of it, hence ThrowsAny.
            Assert.ThrowsAny<CryptographicException>(() => Crypto.Decrypt(cipher, "other"));
        }

        [Fact]
        public void GZipRoundTrips()
        {
            // The non-ASCII "ä" must survive compression and Base64 unchanged.
            Assert.Equal("äbc äbc", StringUtils.UnGZipBase64String(StringUtils.GZipAndBase64String("äbc äbc")));
            var data = Encoding.UTF8.GetBytes("payload");
            Assert.Equal(data, StreamUtils.DecompressGZip(StreamUtils.CompressGZip(data)));
            // Compress and Decompress form their own pair, tested only against each other and not
            // against the GZip pair.
            Assert.Equal(data, StreamUtils.Decompress(StreamUtils.Compress(data)));
        }
    }
}
