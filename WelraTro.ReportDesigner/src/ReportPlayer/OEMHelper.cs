/*
 * Lets a signed Base64 key carry a replacement display title, and substitutes that title into
 * text. GetOEMKey builds keys; SetOEMTitle checks a key with GetOEMString and stores the decoded
 * title on the shared Instance. Replace then uses that stored title for later text.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace WelraTro.ReportPlayer
{
    public sealed class OEMHelper
    {
        private const string SOLRODOR = "SOLRODOR";
        private static readonly Random _rnd = new Random();
        private static readonly SHA1Managed _hash = new SHA1Managed();

        public static readonly OEMHelper Instance = new OEMHelper();

        private OEMHelper()
        {
        }

        public string OEMTitle { get; private set; }

        /// <summary>
        /// An empty key leaves any earlier title in place, but a key that fails the check sets the
        /// title to null; the result reports whether a title is now stored.
        /// </summary>
        public bool SetOEMTitle(string oemKey)
        {
            if (!string.IsNullOrEmpty(oemKey))
                OEMTitle = GetOEMString(oemKey);

            return OEMTitle != null;
        }

        public string Replace(string text)
        {
            if (OEMTitle != null)
                return text.Replace(SOLRODOR, OEMTitle);

            return text;
        }

        public static string GetOEMKey(string text)
        {
            var content = Encoding.UTF8.GetBytes(text);
            // Two random bytes go in front of the UTF-8 text, so the same text gives different
            // keys; for "AB" the signed block is 4 bytes long.
            var signature = BitConverter.GetBytes((ushort)_rnd.Next(255, 65535)).Concat(content).ToArray();
            // Bytes 7 and 8 of the SHA-1 digest go in front as a check value; for "AB" that gives
            // 6 bytes, which is 8 Base64 characters.
            return Convert.ToBase64String(_hash.ComputeHash(signature).Skip(7).Take(2).Concat(signature).ToArray());
        }

        private string GetOEMString(string oemKey)
        {
            try
            {
                var asBytes = Convert.FromBase64String(oemKey);
                var signature = new[] { asBytes[0], asBytes[1] };
                var content = asBytes.Skip(2);
                // The hash covers the random prefix and the text, which is the same block
                // GetOEMKey hashed, so a valid key's check bytes match.
                var hash = _hash.ComputeHash(content.ToArray());

                if (!signature.SequenceEqual(hash.Skip(7).Take(2)))
                    return null;

                // The first two bytes of the hashed block are the random prefix, so they are
                // skipped before decoding. Bad Base64 or a key shorter than two bytes is caught
                // and gives null.
                return Encoding.UTF8.GetString(content.Skip(2).ToArray());
            }
            catch
            {
                return null;
            }
        }
    }
}
