/*
 * Extension methods that let a FileInfo be read directly by passing its FullName to the matching
 * static File method, so encoding detection and exceptions are those of File. ToByteArray copies a
 * stream from its current position to its end into a new array, leaving the source open and
 * positioned at its end.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace WelraTro.Toolkit.IO
{
    public static class IOExtensions
    {
        public static byte[] ReadAllBytes(this FileInfo fileInfo)
        {
            return File.ReadAllBytes(fileInfo.FullName);
        }

        public static string[] ReadAllLines(this FileInfo fileInfo)
        {
            return File.ReadAllLines(fileInfo.FullName);
        }

        public static string[] ReadAllLines(this FileInfo fileInfo, Encoding encoding)
        {
            return File.ReadAllLines(fileInfo.FullName, encoding);
        }

        public static string ReadAllText(this FileInfo fileInfo)
        {
            return File.ReadAllText(fileInfo.FullName);
        }

        public static string ReadAllText(this FileInfo fileInfo, Encoding encoding)
        {
            return File.ReadAllText(fileInfo.FullName, encoding);
        }

        /// <summary>
        /// Unlike ReadAllLines, this is lazy: the file is opened on first enumeration and read line
        /// by line.
        /// </summary>
        public static IEnumerable<string> ReadLines(this FileInfo fileInfo)
        {
            return File.ReadLines(fileInfo.FullName);
        }

        public static IEnumerable<string> ReadLines(this FileInfo fileInfo, Encoding encoding)
        {
            return File.ReadLines(fileInfo.FullName, encoding);
        }

        public static byte[] ToByteArray(this Stream stream)
        {
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
