/*
 * Helpers over the file system service for writing a byte array through a stream, emptying a
 * directory, and reading and writing text with the runtime's default encoding.
 */
using System.IO;
using System.Text;

namespace WelraTro.IO
{
    public static class FileSystemServiceExtensions
    {
        public static void WriteFileContent(this IFileSystemService service, string relativePath, byte[] content)
        {
            using (var stream = new MemoryStream(content))
            {
                service.WriteFile(relativePath, stream);
            }
        }

        /// <summary>
        /// Deletes the files and then the subdirectories directly under the path, and leaves the
        /// directory itself in place; file entries are cut down to a file name before combining,
        /// while directory entries are combined as returned.
        /// </summary>
        public static void ClearDirectory(this IFileSystemService service, string relativePath)
        {
            foreach (var file in service.GetFiles(relativePath))
            {
                service.DeleteFile(Path.Combine(relativePath, Path.GetFileName(file)));
            }
            foreach (var directory in service.GetDirectories(relativePath))
            {
                service.DeleteDirectory(Path.Combine(relativePath, directory));
            }
        }

        public static string ReadAllText(this IFileSystemService service, string relativePath)
        {
            // Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on .NET
            // Core, so the bytes these overloads read and write depend on the runtime.
            return service.ReadAllText(relativePath, Encoding.Default);
        }

        public static void WriteAllText(this IFileSystemService service, string relativePath, string data)
        {
            service.WriteAllText(relativePath, data, Encoding.Default);
        }
    }
}
