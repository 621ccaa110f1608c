using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.IO.Compression;
using WelraTro.Toolkit.IO;

namespace WelraTro.Toolkit {
  /// <summary>
  /// Cryptographic hash utilities.
  /// </summary>
  public static class Crypto {
    /// <summary>
    /// The salt is written into the stream at this fixed size and read back at the same size, so
    /// changing it makes existing encrypted data unreadable.
    /// </summary>
    private const int SALT_LENGTH = 8;

    private const string DEFAULT_HEADER = "G5-CRYPTO";

    private static readonly char[] _base36 = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();

    /// <summary>
    /// Version written for uncompressed output. No compression flag byte follows it.
    /// </summary>
    private static readonly byte[] _v1_0 = { 1, 0 };

    /// <summary>
    /// Version written for compressed output. It is followed by one flag byte, and Decrypt rejects
    /// any stream newer than this.
    /// </summary>
    private static readonly byte[] _version = { 1, 1 };

    private static String _header = DEFAULT_HEADER;

    private static String _base64Header;

    /// <summary>
    /// Gets or sets a header to indentify enccrypt content.
    /// </summary>
    public static String Header {
      // Setting Header to null falls back to the default.
      get { return _header ?? DEFAULT_HEADER; }
      set {
        _header = value;
        // Clears the cached base64 form so it cannot go stale after the header changes.
        Base64Header = null;
      }
    }

    /// <summary>
    /// Gets the base64 encoded header.
    /// </summary>
    public static String Base64Header {
      get { return _base64Header; }
      set { _base64Header = value; }
    }

    /// <summary>
    /// Compute SHA1 hash
    /// </summary>
    /// <param name="text">The text to get a hash of</param>
    /// <returns>The hex-string representation of the hash</returns>
    public static String ComputeHash(String text) {
      if (text == null) throw new ArgumentNullException("text");
      // Hashes the UTF-16 bytes, so the result differs from a hash of the same text in UTF-8.
      return TypeUtils.ToHexString(ComputeHash(Encoding.Unicode.GetBytes(text)));
    }

    public static Byte[] ComputeHash(Byte[] data) {
      return new SHA1Managed().ComputeHash(data);
    }

    public static Byte[] GetRandomBytes(Int32 length) {
      var salt = new Byte[length];
      new RNGCryptoServiceProvider().GetBytes(salt);
      return salt;
    }

    /// <summary>
    /// Reversible salted-hash using an internal header and nibble swapping.
    /// </summary>
    /// <remarks>
    /// This method is for general obfuscation, it is not cryptographically secure.
    /// </remarks>
    /// <param name="plainText">The null or empty strings will not be altered. Other values will be converted to UTF-8</param>
    /// <returns>The processes text</returns>
    public static String Scramble(String plainText) {
      if (plainText == null) return null;
      if (plainText == String.Empty) return String.Empty;
      // The header bytes stay unswapped, so Unscramble can recognise scrambled text by its leading
      // bytes.
      var bytes = Encoding.UTF8.GetBytes(Header + plainText);
      NibbleSwap(bytes, Encoding.UTF8.GetByteCount(Header));
      return Convert.ToBase64String(bytes);
    }

    /// <summary>
    /// Reverses <see cref="Scramble"/>.
    /// </summary>
    /// <remarks>
    /// This method is for general obfuscation, it is not cryptographically secure.
    /// </remarks>
    /// <param name="base64Text">The null or empty strings will not be altered. Text without the header is returned unchanged</param>
    /// <returns>The processes text</returns>
    public static String Unscramble(String base64Text) {
      if (base64Text == null) return null;
      if (base64Text == String.Empty) return String.Empty;
      try {
        var bytes = Convert.FromBase64String(base64Text);
        var length = Encoding.UTF8.GetByteCount(Header);
        // Math.Min keeps input shorter than the header from reading past the end.
        var header = Encoding.UTF8.GetString(bytes, 0, Math.Min(length, bytes.Length));
        // Text without the header comes back as given, so already-plain values pass through.
        if (header != Header) return base64Text;
        // A nibble swap is its own inverse, so the same call undoes Scramble.
        NibbleSwap(bytes, length);
        return Encoding.UTF8.GetString(bytes, length, bytes.Length - length);
      } catch (FormatException) {
        // Input that is not valid base64 also comes back as given.
        return base64Text;
      }
    }

    /// <summary>
    /// Builds the digits from least significant up, e.g. 71 gives 71 % 36 = 35 ('Z'), then 1, so
    /// "1Z". Zero gives "0" because the loop body runs once.
    /// </summary>
    public static String Base36Encode(ulong value) {
      var result = "";
      do {
        result = _base36[value % 36].ToString() + result;
        value /= 36;
      } while (value != 0);
      return result;
    }

    /// <summary>
    /// Encodes as UTF-16 before encrypting. Null and empty pass through with no header.
    /// </summary>
    public static String Encrypt(String plainText, String password, Boolean compress = false) {
      if (plainText == null) return null;
      if (plainText == String.Empty) return String.Empty;
      using (var input = new MemoryStream(Encoding.Unicode.GetBytes(plainText))) {
        using (var output = new MemoryStream()) {
          Encrypt(input, output, password, compress);
          return Convert.ToBase64String(output.ToArray());
        }
      }
    }

    /// <exception cref="System.ArgumentNullException"><paramref name="input"/> is null.<br />-or-<br /><paramref name="output"/> is null.<br />-or-<br /><paramref name="password"/> is null.</exception>
    public static void Encrypt(Stream input, Stream output, String password) {
      Encrypt(input, output, password, false);
    }

    /// <exception cref="System.ArgumentNullException"><paramref name="input"/> is null.<br />-or-<br /><paramref name="output"/> is null.<br />-or-<br /><paramref name="password"/> is null.</exception>
    public static void Encrypt(Stream input, Stream output, String password, Boolean compress) {
      // Stream layout: header (UTF-16 bytes of Header), 2 version bytes, a compress flag byte for
      // 1.1 only, 8 salt bytes, 20-byte SHA1 of the password, IV, 20-byte plaintext hash, then
      // ciphertext.
      if (input == null) throw new ArgumentNullException("input");
      if (output == null) throw new ArgumentNullException("output");
      if (password == null) throw new ArgumentNullException("password");
      var hashAlgorithm = new SHA1Managed();
      var tmpAlgo = CreateCryptoAlgorithm();
      var header = Encoding.Unicode.GetBytes(Header);
      var salt = GetRandomBytes(SALT_LENGTH);
      var passwordHash = ComputeHash(Encoding.Unicode.GetBytes(password));
      var key = GenerateKey(password, salt, tmpAlgo.KeySize >> 3);
      var hash = new Byte[(hashAlgorithm.HashSize >> 3)];
      tmpAlgo.GenerateIV();
      output.Write(header, 0, header.Length);
      if (compress) {
        output.Write(_version, 0, _version.Length);
        output.WriteByte(Convert.ToByte(compress));
      } else {
        output.Write(_v1_0, 0, _v1_0.Length);
      }
      output.Write(salt, 0, salt.Length);
      output.Write(passwordHash, 0, passwordHash.Length);
      output.Write(tmpAlgo.IV, 0, tmpAlgo.BlockSize >> 3);
      // The plaintext hash is only known after all input is copied. This slot is filled in later,
      // so output must be seekable.
      var hashPos = output.Position;
      output.Write(hash, 0, hash.Length);
      var encryptor = tmpAlgo.CreateEncryptor(key, tmpAlgo.IV);
      var nonCompressEncStream = new CryptoStream(output, encryptor, CryptoStreamMode.Write);
      var deflate = new DeflateStream(nonCompressEncStream, CompressionMode.Compress, true);
      CryptoStream cs;
      // The hashing stream is outermost, so the stored hash covers the plaintext, not the
      // compressed or encrypted bytes.
      if (compress) cs = new CryptoStream(deflate, hashAlgorithm, CryptoStreamMode.Write);
      else cs = new CryptoStream(nonCompressEncStream, hashAlgorithm, CryptoStreamMode.Write);
      StreamUtils.CopyStream(input, cs);
      // Order matters: finish the hash, then close deflate (leaveOpen true keeps the cipher stream
      // open) to emit its last block, then flush the cipher padding. Any other order truncates the
      // ciphertext.
      cs.FlushFinalBlock();
      if (compress) {
        deflate.Close();
        nonCompressEncStream.FlushFinalBlock();
      }
      // Seeks back and overwrites the zero placeholder. Any later writes go after this position.
      output.Position = hashPos;
      output.Write(hashAlgorithm.Hash, 0, (hashAlgorithm.HashSize >> 3));
      output.Flush();
      cs.Close();
      nonCompressEncStream.Close();
      hashAlgorithm.Clear();
      tmpAlgo.Clear();
    }

    /// <exception cref="System.Security.Cryptography.CryptographicException">Thrown if the stream is not encrypted or if the password is incorrect.</exception>
    public static String Decrypt(String base64Text, String password) {
      if (base64Text == null) return null;
      if (base64Text == String.Empty) return String.Empty;
      using (var inputStream = new MemoryStream(Convert.FromBase64String(base64Text))) {
        using (var outputStream = new MemoryStream()) {
          Decrypt(inputStream, outputStream, password);
          return Encoding.Unicode.GetString(outputStream.ToArray());
        }
      }
    }

    /// <exception cref="System.ArgumentNullException"><paramref name="input"/> is null.<br />-or-<br /><paramref name="output"/> is null.<br />-or-<br /><paramref name="password"/> is null.</exception>
    /// <exception cref="System.Security.Cryptography.CryptographicException">Thrown if the stream is not encrypted or if the password is incorrect.</exception>
    public static void Decrypt(Stream input, Stream output, String password) {
      if (input == null) throw new ArgumentNullException("input");
      if (output == null) throw new ArgumentNullException("output");
      if (password == null) throw new ArgumentNullException("password");
      var hashAlgorithm = new SHA1Managed();
      var tmpAlgo = CreateCryptoAlgorithm();
      var cryptoHeader = Encoding.Unicode.GetBytes(Header);
      var passwordHash = ComputeHash(Encoding.Unicode.GetBytes(password));
      var readCryptoHeader = new Byte[cryptoHeader.Length];
      var readVersion = new Byte[_version.Length];
      var salt = new Byte[SALT_LENGTH];
      var readPasswordHash = new Byte[passwordHash.Length];
      var iv = new Byte[tmpAlgo.BlockSize >> 3];
      var hash = new Byte[hashAlgorithm.HashSize >> 3];
      input.Read(readCryptoHeader, 0, readCryptoHeader.Length);
      // Any result other than -1 from ArrayUtils.Compare is treated as a mismatch.
      if (ArrayUtils.Compare(readCryptoHeader, cryptoHeader) != -1) throw new CryptographicException("Stream has invalid crypto header.");
      input.Read(readVersion, 0, readVersion.Length);
      // Older versions are accepted, and only versions newer than 1.1 are refused.
      if (readVersion[0] > _version[0] || (readVersion[0] == _version[0] && readVersion[1] > _version[1])) {
        throw new CryptographicException("Stream version not compatible with current crypto version.");
      }
      var compressed = false;
      // Only 1.1 carries the compression flag byte. 1.0 goes straight to the salt.
      if (readVersion[0] == 1 && readVersion[1] == 1) {
        compressed = Convert.ToBoolean(input.ReadByte());
      }
      input.Read(salt, 0, salt.Length);
      input.Read(readPasswordHash, 0, readPasswordHash.Length);
      input.Read(iv, 0, iv.Length);
      // The password is checked against the stored SHA1 before any key derivation or decryption.
      if (ArrayUtils.Compare(readPasswordHash, passwordHash) != -1) throw new CryptographicException("Incorrect decryption key.");
      tmpAlgo.IV = iv;
      tmpAlgo.Key = GenerateKey(password, salt, tmpAlgo.KeySize >> 3);
      // Reading the stored hash leaves the input positioned at the first ciphertext byte.
      input.Read(hash, 0, hash.Length);
      try {
        var decryptor = tmpAlgo.CreateDecryptor();
        using (var nonDecComStream = new CryptoStream(input, decryptor, CryptoStreamMode.Read)) {
          using (var deflate = new DeflateStream(nonDecComStream, CompressionMode.Decompress)) {
            // Deflate is always constructed but only read from when the stream is compressed.
            using (var cs = compressed
                                ? new CryptoStream(deflate, hashAlgorithm, CryptoStreamMode.Read)
                                : new CryptoStream(nonDecComStream, hashAlgorithm, CryptoStreamMode.Read)) {
              StreamUtils.CopyStream(cs, output);
            }
          }
        }
        // The hash is compared only after the whole stream is read, so output already holds the
        // data when a mismatch throws.
        if (ArrayUtils.Compare(hash, hashAlgorithm.Hash) != -1) throw new CryptographicException("Hash failed.");
      } catch (CryptographicException ex) {
        // Padding errors and hash mismatches alike surface as "corrupted", with the cause kept as
        // the inner exception.
        throw new CryptographicException("Data-stream is corrupted.", ex);
      }
      hashAlgorithm.Clear();
      tmpAlgo.Clear();
    }

    /// <summary>
    /// Same password and salt always give the same key, which is how Decrypt rebuilds it. keySize
    /// is in bytes.
    /// </summary>
    private static Byte[] GenerateKey(String password, Byte[] salt, Int32 keySize) {
      // Use Rfc2898 to derive most resolvable hash
      Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(password, salt);
      return key.GetBytes(keySize);
    }

    /// <summary>
    /// Encrypt and Decrypt both take their settings from here, so a change here affects reading
    /// existing data.
    /// </summary>
    private static SymmetricAlgorithm CreateCryptoAlgorithm() {
      return new RijndaelManaged() {
        Padding = PaddingMode.PKCS7,
      };
    }

    /// <summary>
    /// Swaps the high and low nibbles of each byte from startIndex, e.g. 0x3C &lt;&lt; 4 = 0x3C0,
    /// plus 0x03 = 0x3C3, and the byte cast keeps 0xC3.
    /// </summary>
    private static void NibbleSwap(Byte[] bytes, Int32 startIndex) {
      for (Int32 i = startIndex; i < bytes.Length; i++)
        bytes[i] = (Byte)((bytes[i] << 4) + (bytes[i] >> 4));
    }
  }
}
