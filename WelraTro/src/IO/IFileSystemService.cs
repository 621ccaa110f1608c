/*
 * File system contract over relative paths. It lists files and directories, optionally by pattern,
 * and returns FileSystemEntryInfo for one entry or many. It creates and deletes directories,
 * checks for and deletes files, and copies them. File contents are read or written as streams, as
 * text with an explicit Encoding, or as byte arrays.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using WelraTro.Toolkit.IO;

namespace WelraTro.IO
{
	public interface IFileSystemService
	{
		IEnumerable<string> GetFiles(string relativePath);
		IEnumerable<string> GetFiles(string relativePath, string pattern);
		IEnumerable<string> GetDirectories(string relativePath);
		IEnumerable<string> GetDirectories(string relativePath, string pattern);
		FileSystemEntryInfo GetInfo(string relativePath);
		IEnumerable<FileSystemEntryInfo> GetInfos(string relativePath);
		bool DirectoryExists(string relativePath);
		void CreateDirectory(string relativePath);
		void DeleteDirectory(string relativePath);
		bool FileExists(string relativePath);
		void DeleteFile(string relativePath);
		void CopyFile(string fromRelativePath, string toRelativePath);
		void WriteFile(string relativePath, Stream content);
		/// <summary>
		/// Text writes and reads take the Encoding explicitly, so both sides must use the same one
		/// to round-trip content.
		/// </summary>
		void WriteAllText(string relativePath, string data, Encoding encoding);
		void WriteAllBytes(string relativePath, byte[] data);
		Stream ReadFile(string relativePath);
		string ReadAllText(string relativePath, Encoding encoding);
		byte[] ReadAllBytes(string relativePath);
	}
}
