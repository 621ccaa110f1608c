/*
 * Reads delimited text one line at a time from a file or stream, splitting each line on a
 * separator and optionally consuming one header line during construction.
 */
namespace WelraTro.Toolkit.Text
{
	using System;
	using System.IO;

	public class CsvReader : IDisposable
	{
		private readonly StreamReader _reader;

		public CsvReader(string path, bool hasHeader = true, char separator = ';')
		{
			_reader = new StreamReader(path);

			if (hasHeader)
				ReadLine(separator);
		}

		public CsvReader(Stream stream, bool hasHeader = true, char separator = ';')
		{
			_reader = new StreamReader(stream);

			if (hasHeader)
				ReadLine(separator);
		}

		public string[] ReadLine(char separator = ';')
		{
			var line = _reader.ReadLine();
			// Null at end of input, so callers loop until null; "a;b;;c" gives four fields, the
			// third empty.
			return line?.Split(separator);
		}

		public void Dispose()
		{
			_reader.Dispose();
		}
	}
}
