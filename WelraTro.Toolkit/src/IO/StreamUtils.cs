using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using JetBrains.Annotations;

namespace WelraTro.Toolkit.IO
{
    /// <summary>
    /// Helpers to copy, base64-encode and compress streams, files and byte arrays.
    /// </summary>
    public static class StreamUtils
    {
        /// <summary>
        /// Copies all data from one stream to another stream.
        /// </summary>
        /// <param name="from">
        /// The from.
        /// </param>
        /// <param name="to">
        /// The to.
        /// </param>
        public static void CopyStream( Stream from, Stream to )
        {
            // Copies in 4096-byte chunks until Read returns 0; neither stream is closed.
            var buf = new byte[4096];
            while( true )
            {
                int numRead = from.Read( buf, 0, buf.Length );
                if( numRead == 0 )
                    break;

                to.Write( buf, 0, numRead );
            }

            to.Flush();
        }

        /// <summary>
        /// Reads all text into memory and writes it back with an extra line ending; closing the
        /// reader and writer also closes both streams.
        /// </summary>
        public static void CopyTextStream( Stream from, Stream to )
        {
            TextReader reader = null;
            TextWriter writer = null;
            try
            {
                reader = new StreamReader( from );
                writer = new StreamWriter( to );
                writer.WriteLine( reader.ReadToEnd() );
                writer.Flush();
            }
            finally
            {
                if( reader != null )
                    reader.Close();

                if( writer != null )
                    writer.Close();
            }
        }

        /// <summary>
        /// Converts a lambda expression writing content into a Stream to a Byte[].
        /// </summary>
        /// <example>
        /// var bytes = StreamUtils.ToArray( output => ObjectExtensions.WriteToStream( sender ) );
        /// </example> 
        /// <param name="writeToStream">A lambda expression describing how to write content to a stream.</param>
        /// <returns>A byte array.</returns>
        public static byte[] ToArray( Action<Stream> writeToStream )
        {
            // The Flush and rewind are harmless here since ToArray returns the whole buffer
            // regardless of position.
            using( var ms = new MemoryStream() )
            {
                writeToStream( ms );
                ms.Flush();
                ms.Position = 0;
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Converts a Byte[] to a Stream.
        /// </summary>
        /// <param name="buf">The byte[] to convert.</param>
        /// <returns>The returned stream. This method never returns null.</returns>
        public static Stream ToStream( byte[] buf )
        {
            return new MemoryStream( buf );
        }

        /// <summary>
        /// Creates an output stream which includes both base64 and compression support.
        /// </summary>
        /// <param name="output">Output stream to wrap.</param>
        /// <returns>Output stream with base64 and compression support added.</returns>
        public static Stream CreateCompressedBase64OutputStream( Stream output )
        {
            return CreateBase64OutputStream( CreateCompressedOutputStream( output ) );
        }

        /// <summary>
        /// Create an output stream with base64 support.
        /// </summary>
        /// <param name="output">Output stream to base64 encode.</param>
        /// <returns>Output stream which is base64 encoded.</returns>
        public static Stream CreateBase64OutputStream( Stream output )
        {
            // The CryptoStream must be disposed or FlushFinalBlock called, or the last partial
            // base64 group is not written.
            var base64 = new ToBase64Transform();
            return new CryptoStream( output, base64, CryptoStreamMode.Write );
        }

        /// <summary>
        /// Create an output stream with compression support.
        /// </summary>
        /// <param name="output">Output stream to compress.</param>
        /// <returns>Output stream which is compressed.</returns>
        public static Stream CreateCompressedOutputStream( Stream output )
        {
            // leaveOpen is true, so disposing the compressor keeps the wrapped stream open.
            return new DeflateStream( output, CompressionMode.Compress, true );
        }

        /// <summary>
        /// Determine the gzip compressed bytes of the specified data.
        /// </summary>
        /// <param name="sourceStream">Source data to be gzip compressed.</param>
        /// <returns>The gzip compressed bytes of the source stream.</returns>
        public static byte[] CompressGZip([NotNull] Stream sourceStream)
        {
            return CompressOrDecompressGZip(sourceStream, CompressionMode.Compress);
        }

        /// <summary>
        /// Determine the gzip compressed bytes of the specified data.
        /// </summary>
        /// <param name="sourceData">Source data to be gzip compressed.</param>
        /// <returns>The gzip compressed bytes of the source data.</returns>
        public static byte[] CompressGZip([NotNull] byte[] sourceData)
        {
            return CompressOrDecompressGZip(sourceData, CompressionMode.Compress);
        }

        /// <summary>
        /// Determine the gzip decompressed bytes of the specified data.
        /// </summary>
        /// <param name="sourceStream">Source data to be gzip decompress.</param>
        /// <returns>The gzip decompressed bytes of the source stream.</returns>
        public static byte[] DecompressGZip([NotNull] Stream sourceStream)
        {
            return CompressOrDecompressGZip(sourceStream, CompressionMode.Decompress);
        }

        /// <summary>
        /// Determine the gzip decompressed bytes of the specified data.
        /// </summary>
        /// <param name="sourceData">Source data to be gzip decompress.</param>
        /// <returns>The gzip decompressed bytes of the source data.</returns>
        public static byte[] DecompressGZip([NotNull] byte[] sourceData)
        {
            return CompressOrDecompressGZip(sourceData, CompressionMode.Decompress);
        }

        /// <summary>
        /// These overloads wrap the byte array in a read-only stream and reuse the stream version.
        /// </summary>
        private static byte[] CompressOrDecompressGZip([NotNull] byte[] sourceData, CompressionMode mode)
        {
            using (var sourceMs = new MemoryStream(sourceData))
            {
                return CompressOrDecompressGZip(sourceMs, mode);
            }
        }

        private static byte[] CompressOrDecompressGZip([NotNull] Stream sourceStream, CompressionMode mode)
        {
            using (var output = new MemoryStream())
            {
                CompressOrDecompressToGZip(sourceStream, output, mode);
                // ToArray is read after the GZip stream has been disposed, which is what writes
                // the gzip trailer into the output.
                return output.ToArray();
            }
        }

        /// <summary>
        /// Pump the specified contents of the source stream to the target stream in a gzip compressed format.
        /// </summary>
        /// <param name="sourceStream">Source stream to read.</param>
        /// <param name="targetStream">Target stream to write gzip compressed source stream's contents.</param>
        public static void CompressToGZip([NotNull] Stream sourceStream, [NotNull] Stream targetStream)
        {
            CompressOrDecompressToGZip(sourceStream, targetStream, CompressionMode.Compress);
        }

        /// <summary>
        /// Pump the specified contents of the source data to the target stream in a gzip compressed format.
        /// </summary>
        /// <param name="sourceData">Source data to compress.</param>
        /// <param name="targetStream">Target stream to write gzip compressed source data.</param>
        public static void CompressToGZip([NotNull] byte[] sourceData, [NotNull] Stream targetStream)
        {
            CompressOrDecompressToGZip(sourceData, targetStream, CompressionMode.Compress);
        }

        /// <summary>
        /// Pump the specified contents of the gzip compressed source stream to the target stream in an uncompressed format.
        /// </summary>
        /// <param name="sourceStream">Source stream to read.</param>
        /// <param name="targetStream">Target stream to write gzip decompressed source stream's contents.</param>
        public static void DecompressToGZip([NotNull] Stream sourceStream, [NotNull] Stream targetStream)
        {
            CompressOrDecompressToGZip(sourceStream, targetStream, CompressionMode.Decompress);
        }

        /// <summary>
        /// Pump the specified contents of the gzip compressed source data to the target stream in an uncompressed format.
        /// </summary>
        /// <param name="sourceData">Source data to uncompress.</param>
        /// <param name="targetStream">Target stream to write gzip decompressed data.</param>
        public static void DecompressToGZip([NotNull] byte[] sourceData, [NotNull] Stream targetStream)
        {
            CompressOrDecompressToGZip(sourceData, targetStream, CompressionMode.Decompress);
        }

        private static void CompressOrDecompressToGZip([NotNull] byte[] sourceData, [NotNull] Stream targetStream, CompressionMode mode)
        {
            using (var sourceMs = new MemoryStream(sourceData))
            {
                CompressOrDecompressToGZip(sourceMs, targetStream, mode);
            }
        }

        /// <summary>
        /// Compression wraps the target and decompression wraps the source; in both cases the
        /// wrapped stream is closed when the GZip stream is disposed.
        /// </summary>
        private static void CompressOrDecompressToGZip([NotNull] Stream sourceStream, [NotNull] Stream targetStream, CompressionMode mode)
        {
            if (mode == CompressionMode.Compress)
            {
                // Disposing here closes targetStream, so callers cannot keep writing to it
                // afterwards.
                using (var gzipStream = new GZipStream(targetStream, mode))
                {
                    sourceStream.CopyTo(gzipStream);
                }
            }
            else
            {
                // Disposing here closes sourceStream; the target stays open.
                using (var gzipStream = new GZipStream(sourceStream, mode))
                {
                    gzipStream.CopyTo(targetStream);
                }
            }
        }

        /// <summary>
        /// Determine the compressed bytes of the specified data.
        /// </summary>
        /// <param name="sourceStream">Source data to be compressed</param>
        /// <returns>The compressed bytes of the source stream.</returns>
        /// <remarks>
        /// Use Cases:
        /// - The presence of GZip compression in the flow context map feed is at the discretion of the map provider. (by name is not a guarantee)
        /// - Use when specifically required to do so.
        /// </remarks>
        [Obsolete( "Use ICompressionService implementation instead." )]
        public static byte[] Compress( Stream sourceStream )
        {
            return CompressOrDecompress( sourceStream, CompressionMode.Compress );
        }

        /// <summary>
        /// Determine the compressed bytes of the specified data.
        /// </summary>
        /// <param name="sourceData">Source data to be compressed</param>
        /// <returns>The compressed bytes of the source data.</returns>
        /// <remarks>
        /// Use Cases:
        /// - The presence of GZip compression in the flow context map feed is at the discretion of the map provider. (by name is not a guarantee)
        /// - Use when specifically required to do so.
        /// </remarks>
        [Obsolete( "Use ICompressionService implementation instead." )]
        public static byte[] Compress( byte[] sourceData )
        {
            return CompressOrDecompress( sourceData, CompressionMode.Compress );
        }

        /// <summary>
        /// Determine the decompressed bytes of the specified data.
        /// </summary>
        /// <param name="sourceStream">Source data to be decompressed</param>
        /// <returns>The decompressed bytes of the source stream.</returns>
        /// <remarks>
        /// Use Cases:
        /// - The presence of GZip compression in the flow context map feed is at the discretion of the map provider. (by name is not a guarantee)
        /// - Use when specifically required to do so.
        /// </remarks>
        [Obsolete( "Use ICompressionService implementation instead." )]
        public static byte[] Decompress( Stream sourceStream )
        {
            return CompressOrDecompress( sourceStream, CompressionMode.Decompress );
        }

        /// <summary>
        /// Determine the decompressed bytes of the specified data.
        /// </summary>
        /// <param name="sourceData">Source data to be decompressed</param>
        /// <returns>The decompressed bytes of the source data.</returns>
        /// <remarks>
        /// Use Cases:
        /// - The presence of GZip compression in the flow context map feed is at the discretion of the map provider. (by name is not a guarantee)
        /// - Use when specifically required to do so.
        /// </remarks>
        [Obsolete( "Use ICompressionService implementation instead." )]
        public static byte[] Decompress( byte[] sourceData )
        {
            return CompressOrDecompress( sourceData, CompressionMode.Decompress );
        }

        private static byte[] CompressOrDecompress([NotNull] byte[] sourceData, CompressionMode mode)
        {
            using (var sourceMs = new MemoryStream(sourceData))
            {
                return CompressOrDecompress(sourceMs, mode);
            }
        }

        private static byte[] CompressOrDecompress([NotNull] Stream sourceStream, CompressionMode mode)
        {
            using (var output = new MemoryStream())
            {
                CompressOrDecompressTo(sourceStream, output, mode);
                return output.ToArray();
            }
        }

        /// <summary>
        /// A compressed copy of the specified contents of the source stream pumped to the target stream.
        /// </summary>
        /// <param name="sourceStream">Source stream to read.</param>
        /// <param name="targetStream">Target stream to write compressed source stream's contents.</param>
        /// <remarks>
        /// Use Cases:
        /// - The presence of GZip compression in the flow context map feed is at the discretion of the map provider. (by name is not a guarantee)
        /// - Use when specifically required to do so.
        /// </remarks>
        [Obsolete( "Use ICompressionService implementation instead." )]
        public static void CompressTo( Stream sourceStream, Stream targetStream )
        {
            CompressOrDecompressTo( sourceStream, targetStream, CompressionMode.Compress );
        }

        /// <summary>
        /// A compressed copy of the specified contents of the source data pumped to the target stream.
        /// </summary>
        /// <param name="sourceData">Source data to compress.</param>
        /// <param name="targetStream">Target stream to write compressed source data.</param>
        /// <remarks>
        /// Use Cases:
        /// - The presence of GZip compression in the flow context map feed is at the discretion of the map provider. (by name is not a guarantee)
        /// - Use when specifically required to do so.
        /// </remarks>
        [Obsolete( "Use ICompressionService implementation instead." )]
        public static void CompressTo( byte[] sourceData, Stream targetStream )
        {
            CompressOrDecompressTo( sourceData, targetStream, CompressionMode.Compress );
        }

        /// <summary>
        /// A decompressed copy of the specified contents of the source stream pumped to the target stream.
        /// </summary>
        /// <param name="sourceStream">Source stream to read.</param>
        /// <param name="targetStream">Target stream to write decompressed source stream's contents.</param>
        /// <remarks>
        /// Use Cases:
        /// - The presence of GZip compression in the flow context map feed is at the discretion of the map provider. (by name is not a guarantee)
        /// - Use when specifically required to do so.
        /// </remarks>
        [Obsolete( "Use ICompressionService implementation instead." )]
        public static void DecompressTo( Stream sourceStream, Stream targetStream )
        {
            CompressOrDecompressTo( sourceStream, targetStream, CompressionMode.Decompress );
        }

        /// <summary>
        /// A decompressed copy of the specified contents of the source stream pumped to the target stream.
        /// </summary>
        /// <param name="sourceData">Source data to decompress.</param>
        /// <param name="targetStream">Target stream to write decompressed data.</param>
        /// <remarks>
        /// Use Cases:
        /// - The presence of GZip compression in the flow context map feed is at the discretion of the map provider. (by name is not a guarantee)
        /// - Use when specifically required to do so.
        /// </remarks>
        [Obsolete( "Use ICompressionService implementation instead." )]
        public static void DecompressTo( byte[] sourceData, Stream targetStream )
        {
            CompressOrDecompressTo( sourceData, targetStream, CompressionMode.Decompress );
        }

        private static void CompressOrDecompressTo([NotNull] byte[] sourceData, [NotNull] Stream targetStream, CompressionMode mode)
        {
            using (var sourceMs = new MemoryStream(sourceData))
            {
                CompressOrDecompressTo(sourceMs, targetStream, mode);
            }
        }

        /// <summary>
        /// Compression wraps the target, which is left open for the caller; decompression wraps
        /// the source, which is closed when the deflate stream is disposed.
        /// </summary>
        private static void CompressOrDecompressTo([NotNull] Stream sourceStream, [NotNull] Stream targetStream, CompressionMode mode)
        {
            if (mode == CompressionMode.Compress)
            {
                using (var deflateStream = new DeflateStream(targetStream, mode, true))
                {
                    sourceStream.CopyTo(deflateStream);
                }
            }
            else
            {
                using (var deflateStream = new DeflateStream(sourceStream, mode))
                {
                    deflateStream.CopyTo(targetStream);
                }
            }
        }

        /// <summary>
        /// Create an input stream with base64 support.
        /// </summary>
        /// <param name="input">Input stream to base64 decode</param>
        /// <returns>Input stream which is base64 decoded.</returns>
        public static Stream CreateBase64InputStream( Stream input )
        {
            var base64 = new FromBase64Transform();
            return new CryptoStream( input, base64, CryptoStreamMode.Read );
        }

        /// <summary>
        /// Create an input stream with decompression support.
        /// </summary>
        /// <param name="input">Input stream to decompress.</param>
        /// <returns>Input stream which is decompressed.</returns>
        public static Stream CreateCompressedInputStream( Stream input )
        {
            // leaveOpen is true, so disposing the decompressor keeps the input stream open.
            return new DeflateStream( input, CompressionMode.Decompress, true );
        }

        /// <summary>
        /// Encode the specified in to out filenames using base64
        /// </summary>
        /// <param name="inFileName">filename to encode</param>
        /// <param name="outFileName">encoded filename</param>
        public static void Encode( string inFileName, string outFileName )
        {
            var base64 = new ToBase64Transform();
            const int bufSize = 4096;

            using( var fileIn = File.OpenRead( inFileName ) )
                using( var fileOut = File.Create( outFileName ) )
                    using( var fileStreamOut = new CryptoStream( fileOut, base64, CryptoStreamMode.Write ) )
                    {
                        var buf = new byte[bufSize];
                        int numRead;
                        while( ( numRead = fileIn.Read( buf, 0, buf.Length ) ) > 0 )
                            fileStreamOut.Write( buf, 0, numRead );

                        fileStreamOut.FlushFinalBlock();
                    }
        }

        /// <summary>
        /// Decodes an encoded file to a file
        /// </summary>
        /// <param name="inFileName">encoded file</param>
        /// <param name="outFileName">output file name</param>
        public static void Decode( string inFileName, string outFileName )
        {
            var base64 = new FromBase64Transform();
            const int bufSize = 4096;

            using( var fileIn = File.OpenRead( inFileName ) )
                using( var fileOut = File.Create( outFileName ) )
                    using( var fileStreamOut = new CryptoStream( fileIn, base64, CryptoStreamMode.Read ) )
                    {
                        var buf = new byte[bufSize];
                        int numRead;
                        while( ( numRead = fileStreamOut.Read( buf, 0, buf.Length ) ) > 0 )
                            fileOut.Write( buf, 0, numRead );

                        fileOut.Flush();
                    }
        }
    }
}
