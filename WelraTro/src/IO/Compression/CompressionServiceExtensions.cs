/*
 * Convenience overloads over the compression service that convert between byte arrays and streams.
 * The stream-to-stream pair at the end creates a fresh MemoryStream, lets the service write into
 * it and returns it, and the caller then owns it. The byte-array overloads wrap their input in a
 * temporary MemoryStream, and the ToBytes overloads copy a MemoryStream result out with ToArray.
 */
using System.IO;

namespace WelraTro.IO.Compression
{
    public static class CompressionServiceExtensions
    {
        public static byte[] DecompressToBytes(this ICompressionService service, Stream compressedStream)
        {
            // The cast requires the returned stream to be a MemoryStream, which is what the Stream
            // overloads below produce; any other stream type throws InvalidCastException.
            using (var stream = (MemoryStream) service.Decompress(compressedStream))
            {
                return stream.ToArray();
            }
        }

        public static byte[] DecompressToBytes(this ICompressionService service, byte[] compressedData)
        {
            using (var stream = (MemoryStream) service.Decompress(compressedData))
            {
                return stream.ToArray();
            }
        }

        public static Stream Decompress(this ICompressionService service, byte[] compressedData)
        {
            // The wrapper is disposed as soon as the call returns, so the returned stream must
            // already hold the full result rather than read lazily from this input.
            using (var stream = new MemoryStream(compressedData))
            {
                return service.Decompress(stream);
            }
        }

        public static byte[] CompressToBytes(this ICompressionService service, byte[] decompressedData)
        {
            using (var stream = (MemoryStream)service.Compress(decompressedData))
            {
                return stream.ToArray();
            }
        }

        public static byte[] CompressToBytes(this ICompressionService service, Stream decompressedStream)
        {
            using (var stream = (MemoryStream)service.Compress(decompressedStream))
            {
                return stream.ToArray();
            }
        }

        public static Stream Compress(this ICompressionService service, byte[] decompressedData)
        {
            using (var stream = new MemoryStream(decompressedData))
            {
                return service.Compress(stream);
            }
        }

        public static Stream Compress(this ICompressionService service, Stream decompressedStream)
        {
            // The service's two-argument Compress writes into this stream, and nothing here resets
            // Position afterwards; ToArray in the ToBytes overloads copies the whole buffer
            // regardless of Position.
            var compressedStream = new MemoryStream();
            service.Compress(decompressedStream, compressedStream);
            return compressedStream;
        }

        public static Stream Decompress(this ICompressionService service, Stream compressedStream)
        {
            var decompressedStream = new MemoryStream();
            service.Decompress(compressedStream, decompressedStream);
            return decompressedStream;
        }
    }
}
