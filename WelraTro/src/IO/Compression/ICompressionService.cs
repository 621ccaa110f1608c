/*
 * Compresses or decompresses from one stream into a target stream, or wraps a compressed stream
 * for decompressed reading.
 */
using System.IO;
using System.IO.Compression;

namespace WelraTro.IO.Compression
{
	public interface ICompressionService
	{
		void Compress(Stream decompressedStream, Stream targetStream);
		void Decompress(Stream compressedStream, Stream targetStream);
		Stream GetDecompressedStream(Stream compressedStream);
	}
}
