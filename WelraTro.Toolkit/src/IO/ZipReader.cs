/*
 * Gives read access to the parts of an Open Packaging Conventions package, looked up by URI
 * string. A file name is first copied entirely into memory by FileUtils.ReadStream, so the file is
 * not held open while the reader lives; a passed stream is used as given. Parts match only on the
 * exact, case-sensitive original URI string, and Dispose closes the package.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;

namespace WelraTro.Toolkit.IO
{
    public class ZipReader : IDisposable
    {
        private readonly Package _package;

        public ZipReader(string zipFileName)
        {
            _package = Open(zipFileName);
        }

        public ZipReader(Stream stream)
        {
            _package = Open(stream);
        }

        private static Package Open(string zipFileName)
        {
            return Package.Open(FileUtils.ReadStream(zipFileName));    
        }

        private static Package Open(Stream stream)
        {
            return Package.Open(stream);
        }

        public IEnumerable<string> Paths
        {
            get { return _package.GetParts().Select(part => part.Uri.OriginalString); }
        }

        public Stream GetStream(string path)
        {
            return GetPart(path).GetStream();
        }

        public byte[] GetBytes(string path)
        {
            using(var stream = GetStream(path))
            {
                var bytes = new byte[stream.Length];
                int offset = 0;
                int read;
                // Loops because Read may return fewer bytes than requested, stopping at the part's
                // length or at the end of the stream.
                while (offset < bytes.Length && (read = stream.Read(bytes, offset, bytes.Length - offset)) > 0)
                    offset += read;
                return bytes;
            }
        }

        private PackagePart GetPart(string path)
        {
            foreach (PackagePart part in _package.GetParts())
            {
                if (part.Uri.OriginalString.Equals(path))
                {
                    return part;
                }
            }
            throw new FileNotFoundException("Not found in archive", path);
        }

        public void Dispose()
        {
            _package.Close();
        }
    }
}
