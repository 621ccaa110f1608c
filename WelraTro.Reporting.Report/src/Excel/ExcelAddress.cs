/*
 * Converts between 1-based row and column numbers and A1-style text. Letters form a base-26 count
 * with no zero digit.
 */
using System;
using System.Globalization;

namespace WelraTro.Reporting.Report.Excel
{
	/// <summary>
	/// Provide support for some common address &lt;-&gt; string conversions.
	/// </summary>
	public static class ExcelAddress
	{
		public static string ToRangeString(int row, int col)
		{
			return ToRangeString(row, col, false, false);
		}
		
		/// <summary>
		/// The arguments are both rows, then both columns. (1,3,2,4) gives "B1:D3".
		/// </summary>
		public static string ToRangeString(int rowFrom, int rowTo, int colFrom, int colTo)
		{
			return ToRangeString(rowFrom, colFrom, false, false) + ":" +
				ToRangeString(rowTo, colTo, false, false);
		}
		
		public static string ToRangeString(int row, int col, bool absRow, bool absCol)
		{
			return ToRangeString(null, row, col, absRow, absCol);
		}

		/// <summary>
		/// A part that is 0 or less is left out, so a column of 0 gives a row-only address.
		/// (null,3,2,true,false) gives "B$3". With both parts 0 and no sheet, the result is null.
		/// </summary>
		public static string ToRangeString(string sheet, int row, int col, bool absRow, bool absCol)
		{
			string result = null;
			
			if (!string.IsNullOrEmpty(sheet))
			{
				result = sheet + "!";
			}
			if (col > 0)
				result += ((absCol) ? "$" : String.Empty) + ColumnString(col);
			if (row > 0)
				result += ((absRow) ? "$" : String.Empty) + row.ToString();
			
			return result;
		}

		/// <summary>
		/// This overload quotes the sheet name, but the one above does not.
		/// </summary>
		public static string ToRangeString(string sheet, string name)
		{
			return string.IsNullOrEmpty(sheet) ? name : string.Format("'{0}'!{1}", sheet, name);
		}
		
		/// <summary>
		/// Letters sort above '9', so this counts the leading letters. "BA24" gives 2.
		/// </summary>
		public static int GetRowIndex(string range)
		{
			int i = 0;

			while (i < range.Length && range[i] > '9')
				i++;
			
			return i;
		}

		internal static int StringToIndex(string s)
		{
			// Simple version. Does not support quotes, commas etc.
			if (s.Length == 1)
				return CharToIndex(s[0]);
			
			// "BA" gives 2*26+1=53. Only uppercase letters map correctly.
			return StringToIndex(s.Remove(s.Length - 1)) * 26 + CharToIndex(s[s.Length - 1]);
		}
		
		private static char IndexToChar(int i)
		{
			return (char) ('A' + i - 1);
		}

		public static string ColumnString(int columnIndex)
		{
			if (columnIndex < 27)
				return IndexToChar(columnIndex).ToString(CultureInfo.InvariantCulture);
			
			// 53 gives ColumnString(2)="B" plus IndexToChar(52%26+1)="A", which makes "BA". 27
			// gives "AA".
			return ColumnString((columnIndex - 1) / 26)
			+ IndexToChar((columnIndex - 1) % 26 + 1).ToString(CultureInfo.InvariantCulture);
		}

		private static int CharToIndex(char c)
		{
			return c - 'A' + 1;
		}
	}
}
