/*
 * Describes one file or directory entry by its relative path, its creation and last-write times
 * and a directory flag.
 */
using System;

namespace WelraTro.IO
{
    public class FileSystemEntryInfo
    {
        public string RelativePath { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime LastWriteTime { get; set; }
        public bool IsDirectory { get; set; }
    }
}
