/*
 * Persists objects as XML files inside one directory of the per-user, per-assembly isolated store,
 * one file per name. Write and Read each open the store, work on m_path combined with the file
 * name, and close the store again, so no store handle is kept between calls. Without an explicit
 * name both derive it from the type through GetName, so an object saved with Write(obj) is found
 * by Read(type) only when that type resolves to the same name. Read turns a missing file or
 * directory into the supplied default, and Delete removes the whole directory recursively.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Xml.Serialization;

namespace WelraTro.Toolkit.IO
{
    public class IsolatedStorage
    {
        readonly string m_path;

        public IsolatedStorage( string path )
        {
            m_path = path;
        }

        #region public member method/properties

        public void Write( object obj)
        {
            string name = GetName(obj.GetType());
            Write(name, obj);
        }

        public void Write(string name, object obj)
        {
            IsolatedStorageFile isoFile = null;
            string fileName = Path.Combine(m_path, name);
            try
            {
                isoFile = IsolatedStorageFile.GetUserStoreForAssembly();
                isoFile.CreateDirectory(m_path);

                // Reads the store's private root-directory field by reflection to reach the real
                // folder on disk; if the field does not exist in the running framework, the
                // attribute marking below is skipped.
                FieldInfo rootInfo = typeof( IsolatedStorageFile ).GetField("m_RootDir", BindingFlags.Instance | BindingFlags.NonPublic );
                if( rootInfo != null )
                {
                    try
                    {
                        string dirName = Path.Combine( rootInfo.GetValue( isoFile ).ToString(), m_path );
                        // Adds Hidden and System to the folder's existing attributes; any failure
                        // here is swallowed so the write itself still goes ahead.
                        File.SetAttributes( dirName, File.GetAttributes( dirName ) | FileAttributes.Hidden | FileAttributes.System );
                    }
                    catch { }
                }

                // FileMode.Create truncates an existing file, so each write replaces the previous
                // object completely.
                using( StreamWriter outStream = new StreamWriter( new IsolatedStorageFileStream( fileName, FileMode.Create, isoFile ) ) )
                    XmlUtils.Serialize( obj, outStream );
            }
            catch (Exception e)
            {
                Logger.Global.LogError( "Error writing to Isolated Storage file: "+fileName, e );
                // Logs with the relative file name, then rethrows so the caller still sees the
                // original exception.
                throw;
            }
            finally
            {
                if (isoFile != null)
                    isoFile.Close();
            }
        }

        public object Read(Type objType)
        {
            return Read(GetName(objType), objType, null);
        }

        public object Read(Type objType, object defaultValue)
        {
            return Read(GetName(objType), objType, defaultValue);
        }

        public object Read(string name, Type objType)
        {
            return Read(name, objType, null);
        }

        /// <summary>
        /// A missing file or directory is logged as a warning and falls through to return
        /// defaultValue; any other error is logged and rethrown.
        /// </summary>
        public object Read(string name, Type objType, object defaultValue)
        {
            IsolatedStorageFile isoFile = null;
            string fileName = Path.Combine(m_path, name);
            try
            {
                isoFile = IsolatedStorageFile.GetUserStoreForAssembly();
                using (StreamReader outStream = new StreamReader(new IsolatedStorageFileStream(fileName, FileMode.Open, isoFile)))
                    return XmlUtils.Deserialize( outStream, objType );
            }
            catch (DirectoryNotFoundException)
            {
                Logger.Global.LogWarning( "Could not find Isolated Storage file: "+fileName );
            }
            catch (FileNotFoundException)
            {
                Logger.Global.LogWarning( "Could not find Isolated Storage file: "+fileName );
            }
            catch (Exception e)
            {
                Logger.Global.LogError( "Error reading from Isolated Storage file: "+fileName, e );
                throw;
            }
            finally
            {
                if (isoFile != null)
                    isoFile.Close();
            }

            // Reached only after a not-found exception, because a successful read returns from
            // inside the using.
            return defaultValue;
        }

        public void Delete()
        {
            try
            {
                using (IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForAssembly())
                {
                   if (isoFile.DirectoryExists(m_path))
                   {
                      // Checking first makes deleting a directory that was never written a no-op.
                      DeleteDirectory(isoFile, m_path);
                   }
                }
            }
            catch (Exception e)
            {
                // Failures are logged only as a warning, yet are still rethrown.
                Logger.Global.LogWarning("Error deleting Isolated Storage directory: " + m_path, e);
                throw;
            }
        }

        #endregion

        #region private member method/properties

        private void DeleteDirectory(IsolatedStorageFile isoFile, string path)
        {
           // The "*.*" pattern under path lists the direct children, whose names come back without
           // the directory, hence the Path.Combine before each delete.
           string filesInDirectory = Path.Combine(path, "*.*");
           foreach (string file in isoFile.GetFileNames(filesInDirectory))
           {
              isoFile.DeleteFile(Path.Combine(path, file));
           }
           // Subdirectories are emptied recursively before the directory itself is removed,
           // because isolated storage deletes only empty directories.
           foreach (string dir in isoFile.GetDirectoryNames(filesInDirectory))
           {
              DeleteDirectory(isoFile, Path.Combine(path, dir));
           }
           isoFile.DeleteDirectory(path);
        }

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        /// <param name="objType">
        /// The object type.
        /// </param>
        private static string GetName(Type objType)
        {
            string name = objType.Name;
            // With inherit false, only an attribute declared on the type itself counts, so a
            // subclass without its own attribute falls back to its plain type name.
            var attributes = (FileNameAttribute[])objType.GetCustomAttributes(typeof(FileNameAttribute), false);
            if (attributes.Length > 0)
                name = attributes[0].Name;

            return name;
        }
        #endregion
    }
}
