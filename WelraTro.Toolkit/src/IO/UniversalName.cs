using System;
using System.IO;
using System.Runtime.InteropServices;

namespace WelraTro.Toolkit.IO
{
    public static class UniversalName
    {
        [Serializable]
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class RemoteNameInfo
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string UniversalName;

            [MarshalAs(UnmanagedType.LPStr)]
            public string ConnectionName;

            [MarshalAs(UnmanagedType.LPStr)]
            public string RemainingPath;
        }

        [DllImport(@"mpr.dll")]
        [return: MarshalAs(UnmanagedType.U4)]
        static extern int WNetGetUniversalName(
            string lpLocalPath,
            [MarshalAs(UnmanagedType.U4)] int dwInfoLevel,
            IntPtr lpBuffer,
            [MarshalAs(UnmanagedType.U4)] ref int lpBufferSize);

        /// <summary>
        /// Checks if two paths are actually the same (could differ when using network shares).
        /// </summary>
        public static bool CompareFileName(string file1, string file2)
        {
            // Paths are compared after full-path expansion and ignoring case, so "C:\A\..\b"
            // equals "c:\B".
            string n1 = Path.GetFullPath(file1);
            string n2 = Path.GetFullPath(file2);

            return n1.Equals(n2, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Converts a file path that refers to a network file to its UNC equivalent
        /// or returns the file path unmodified otherwise.
        /// </summary>
        public static string FromLocal(string localPath)
        {
            // The normalized local path is returned when the call fails, for example for a local
            // drive.
            string result = Path.GetFullPath(localPath).Replace('/', '\\');
            // A 2000-byte buffer is passed; when the call fails the fallback result is used,
            // including when the buffer is too small.
            int size = 2000;
            IntPtr buf = Marshal.AllocHGlobal(size);
            // Level 2 requests the universal-name structure that RemoteNameInfo maps; the native call
            // receives the path as given, not the normalized one.
            if (WNetGetUniversalName(localPath, 2, buf, ref size) == 0)
            {
                var info = new RemoteNameInfo();
                Marshal.PtrToStructure(buf, info);
                result = info.UniversalName;
            }
            Marshal.FreeHGlobal(buf);
            return result;
        }
    }
}
