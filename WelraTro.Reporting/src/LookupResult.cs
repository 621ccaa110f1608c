/*
 * Holds lookup query arguments and results, the results as column metadata plus object rows, with
 * an extension that loads a result into a DataTable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data;
using WelraTro.Toolkit;

namespace WelraTro.Reporting
{
	[DebuggerDisplay("{Name} ({DataType,nq})")]
	public class LookupResultColumn
	{
		public string Name { get; set; }
		public string Text { get; set; }
		public LookupResultColumnDataType DataType { get; set; }
		public LookupResultColumnType Type { get; set; }
	}

	public class LookupResult
	{
		public List<LookupResultColumn> Columns { get; set; }
		public List<object[]> Rows { get; set; }
		public bool IsPeriod { get; set; }
	}

	public class LookupArguments
	{
		public string ReportId { get; set; }
		public Guid ModelId { get; set; }
		public string DimensionAttribute { get; set; }
		public string LookupFilter { get; set; }
		public ParameterValueCollection ParameterValues { get; set; }
	}

	public static class LookupResultExtensions
	{
		/// <summary>
		/// Column types map Text to string, Number to decimal and DateTime to DateTime. Any other
		/// data type throws NotImplementedException before a single row is read.
		/// </summary>
		public static DataTable ToDataTable(this LookupResult lookup)
		{
			var retval = new DataTable();
			var dateTimeColumnIndexes = new List<int>();

			// BeginLoadData suspends notifications, index upkeep and constraint checks until
			// EndLoadData, so the rows load as one batch.
			retval.BeginLoadData();

			for (var i = 0; i < lookup.Columns.Count; i++)
			{
				Type type;
				var resCol = lookup.Columns[i];
				switch (resCol.DataType)
				{
					case LookupResultColumnDataType.Text:
						type = typeof(string);
						break;
					case LookupResultColumnDataType.Number:
						type = typeof(decimal);
						break;
					case LookupResultColumnDataType.DateTime:
						type = typeof(DateTime);
						dateTimeColumnIndexes.Add(i);
						break;
					default:
						throw new NotImplementedException();
				}
				retval.Columns.Add(new DataColumn(resCol.Name, type) {Caption = resCol.Text ?? resCol.Name});
			}

			// Each row array is added by position, so its values must follow the column order; for
			// period lookups, the arrays inside lookup.Rows are changed in place.
			foreach (var values in lookup.Rows)
			{
				if (lookup.IsPeriod)
					RemoveTimePart(values, dateTimeColumnIndexes);
				retval.Rows.Add(values);
			}

			retval.EndLoadData();
			return retval;
		}

		private static void RemoveTimePart(object[] row, List<int> dateTimeColumnIndexes)
		{
			// A null or non-DateTime value becomes DateTime.MinValue, because the as-cast yields
			// null and GetValueOrDefault supplies the default.
			foreach (var dateTimeColumnIndex in dateTimeColumnIndexes)
				row[dateTimeColumnIndex] = (row[dateTimeColumnIndex] as DateTime?).GetValueOrDefault().Date;
		}
	}
}
