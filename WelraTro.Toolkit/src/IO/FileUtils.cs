/*
 * Reads whole files into memory while other processes may still have them open for writing, and
 * checks or rewrites file names against the platform's invalid path and file-name characters.
 * GetSafeFilename uses PathHasInvalidChars as a quick exit, then replaces each character returned
 * by GetInvalidPathAndFilenameChars.
 */
using System.IO;
using System.Linq;

namespace WelraTro.Toolkit.IO
{
    public static class FileUtils
    {
        public static byte[] ReadAllBytes(string path)
        {
            // FileShare.ReadWrite lets the file be read even while another process holds it open
            // for reading or writing.
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var ms = new MemoryStream((int)fs.Length))
            {
                fs.CopyTo(ms);
                return ms.ToArray();
            }
        }

        public static Stream ReadStream(string path)
        {
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var ms = new MemoryStream((int)fs.Length);
                fs.CopyTo(ms);
                // Rewinds so the caller reads from the start; the file is closed on return, while
                // the memory copy stays open and belongs to the caller.
                ms.Position = 0;
                return ms;
            }
        }

        public static bool PathHasInvalidChars(string path)
        {
            // A null or whitespace-only path counts as invalid before any character scan.
            return string.IsNullOrWhiteSpace(path) || path.IndexOfAny(GetInvalidPathAndFilenameChars()) >= 0;
        }

        public static char[] GetInvalidPathAndFilenameChars()
        {
            return Path.GetInvalidFileNameChars().Union(Path.GetInvalidPathChars()).ToArray();
        }

        public static string GetSafeFilename(string filename, char replaceChar = '_')
        {
            if (!PathHasInvalidChars(filename))
            {
                return filename;
            }

            string safeFileName = filename;
            // Replaces every occurrence, so on Windows "a:b?.txt" becomes "a_b_.txt" with the
            // default '_'.
            foreach (char c in GetInvalidPathAndFilenameChars())
            {
                safeFileName = safeFileName.Replace(c, replaceChar);
            }

            return safeFileName;
        }
    }
}
