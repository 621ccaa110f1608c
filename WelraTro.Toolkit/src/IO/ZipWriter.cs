/*
 * Writes a zip archive as a System.IO.Packaging package. The constructor creates or overwrites the
 * file and stamps its properties from AssemblyUtils.GetAssemblyInfo. Each Add copies a file or
 * stream into a new part, and Dispose closes the package.
 */
using System;
using System.IO;
using System.IO.Packaging;

namespace WelraTro.Toolkit.IO
{
	public class ZipWriter : IDisposable
	{
		private readonly Package _package;

		public ZipWriter(string zipFileName)
		{
			_package = Open(zipFileName);
		}

		private static Package Open(string zipFileName)
		{
			AssemblyInfo assemblyInfo = AssemblyUtils.GetAssemblyInfo();

			Package package = Package.Open(zipFileName, FileMode.Create);
			package.PackageProperties.Creator = assemblyInfo.Title;
			package.PackageProperties.Created = DateTime.Now;
			package.PackageProperties.Description = assemblyInfo.Copyright;
			package.PackageProperties.Version = assemblyInfo.Version.ToString();
			return package;
		}

		public void Add(string fileName, bool compress = true)
		{
			var fileInfo = new FileInfo(fileName);

			// Only the file name is kept, so same-named files from different folders map to the
			// same part URI.
			Uri uri = GetUri("/" + fileInfo.Name);
			PackagePart part = CreatePart(uri, compress);
			using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				Add(part, stream);
			}
		}

		public void Add(string name, Stream stream, bool compress = true)
		{
			Uri uri = GetUri(name);
			PackagePart part = CreatePart(uri, compress);
			// The stream is rewound before copying, so it must be seekable, and everything already
			// written to it is included.
			stream.Position = 0;
			Add(part, stream);
		}

		private static void Add(PackagePart part, Stream stream)
		{
			using (Stream dest = part.GetStream())
			{
				StreamUtils.CopyStream(stream, dest);
			}
		}

		private PackagePart CreatePart(Uri uri, bool compress)
		{
			return _package.CreatePart(uri, "application/zip", compress
				? CompressionOption.Maximum
				: CompressionOption.NotCompressed);
		}

		private static Uri GetUri(string name)
		{
			// Spaces are escaped and colons become hyphens, so "/a b:c.txt" becomes
			// "/a%20b-c.txt".
			return new Uri(name.Replace(" ", "%20").Replace(":", "-"), UriKind.Relative);
		}

		public void Dispose()
		{
			_package.Close();
		}
	}
}
