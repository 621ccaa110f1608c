using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using WelraTro.Reporting.Report.Render;
using WelraTro.Toolkit;

namespace WelraTro.Reporting.Report.Instance
{
	#region Support

	/// <summary>
	/// Primitive location type.
	/// </summary>
	/// <remarks>
	/// We are using our own class instead of a framework type like [x]Point or [x]Location so we don't introduce unintended dependencies like System.Drawing in our business code.
	/// </remarks>
	public struct IndexedInfo
	{
		[XmlAttribute]
		public int Column { get; set; }

		[XmlAttribute]
		public string Text { get; set; }

		public IndexedInfo(int column, string text)
		{
			Column = column;
			Text = text;
		}
	}

	/// <summary>
	/// Container for top ranges in each row.
	/// </summary>
	/// <remarks>
	/// Can't use <see cref="NamedList{IndexedInfo}"/> because it's not serializable (<see cref="NamedList{IndexedInfo}.Items"/> is not assigned).
	/// </remarks>
	public struct BlockRow
	{
	    /// <summary>
	    /// Row 0 is the default value and is left out of the XML.
	    /// </summary>
	    [XmlAttribute]
	    [DefaultValue(0)]
	    public int Index { get; set; }

		[XmlArrayItem("NamedRange")]
		public IndexedInfo[] NamedRanges { get; set; }

		public BlockRow(int index)
		{
			Index = index;
			NamedRanges = null;
		}

		/// <summary>
		/// Sets top ranges for a row based on the collection of column indexes.
		/// </summary>
		/// <param name="prefix">Name prefix.</param>
		/// <param name="columns">Column indexes to list as ranges under the current row.</param>
		/// <remarks>
		/// Name of the range is constructed from prefix and column index. When prefix is X_IND and columns IND 10, 11, 12, named ranges will be X_IND_10, X_IND_11, X_IND_12.
		/// </remarks>
		public void SetNamedRanges(string prefix, int[] columns)
		{
			// Null or empty input leaves the existing ranges untouched.
			if (columns == null || columns.Length == 0) return;
			var list = new System.Collections.Generic.List<IndexedInfo>(columns.Length);
			list.AddRange(columns.Select(index => new IndexedInfo(index, prefix + "_" + index)));
			NamedRanges = list.ToArray();
		}

		/// <summary>
		/// Sets range names by collection of indexed ranges.
		/// </summary>
		public void SetTopRanges(string[] ranges, int cnt)
		{
		    string range = null;
            System.Collections.Generic.List<IndexedInfo> list = new System.Collections.Generic.List<IndexedInfo>();
            for (int c = 0; c < cnt; c++)
            {
                // A missing name reuses the last known one, e.g. ranges {"A", null} with count 3
                // give A at 0, 1 and 2.
                if (c < ranges.Length && ranges[c] != null) range = ranges[c];
                // Columns before the first non-null name get no entry.
                if (range != null) list.Add(new IndexedInfo(c, range));
            }
            NamedRanges = list.ToArray();
        }
	}

	/// <summary>
	/// Collection of named ranges.
	/// </summary>
	public class NamedRangeList : NamedList<NamedRange>
	{
		public NamedRangeList()
		{
		}

		public NamedRangeList(System.Collections.Generic.IEnumerable<NamedRange> ranges)
			: base(ranges)
		{
		}
	}

	/// <summary>
	/// Single named ranges.
	/// </summary>
	public class NamedRange : NamedObject
	{
		/// <summary>
		/// Range reference text for this name.
		/// </summary>
		public string Range { get; set; }
	}

	#endregion

}
