/*
 * Wraps a directory that is deleted with all its contents when disposed or, failing that, when
 * finalized. Create insists on a directory that does not exist yet, whereas Use adopts any path as
 * given, so disposing either one deletes it.
 */
using System;
using System.IO;

namespace WelraTro.Toolkit.IO
{
    public class TempDirectory : IDisposable
    {
        public DirectoryInfo Directory { get; set; }
        protected TempDirectory(DirectoryInfo directory)
        {
            Directory = directory;
        }

        public static TempDirectory Create(string path)
        {
            if (System.IO.Directory.Exists(path))
            {
                throw new ArgumentException("The given path '" + path + "' already exists.");
            }

            return new TempDirectory(System.IO.Directory.CreateDirectory(path));
        }

        public static TempDirectory Use(string path)
        {
            return new TempDirectory(new DirectoryInfo(path));
        }

        #region Dispose pattern

        ~TempDirectory()
        {
            Dispose();
        }

        public void Dispose()
        {
            // Suppressing finalization first keeps the finalizer from repeating a Dispose that has
            // already run.
            GC.SuppressFinalize(this);

            try
            {
                Directory.Delete(true);
            }
            catch (Exception e)
            {
                // Deletion errors, such as a file still being open, are logged instead of thrown.
                Toolkit.Logger.Global.LogWarning("Unable to delete temporary folder: "+Directory.FullName, e);
            }
        }
        #endregion
    }
}
