using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace WelraTro.Reporting.Report.Excel
{
	/// <summary>
	/// Represents a range in a spreadsheet.
	/// </summary>
	public class ExcelRange : ICloneable
	{
		/// <summary>Controls the list separator (typically comma or semicolon) used when splitting range strings and rendering them.</summary>
		public static string ListSeparator = ",";

		/// <summary>The maximum number of rows on a sheet.</summary>
		public static int MaxRows = 2147483646;
    	
		/// <summary>The maximum  number of columns on a sheet.</summary>
		public static int MaxColumns = 2147483646;

		/// <summary>
		/// Areas keep the order in which they were added. The first area drives Row, Column, Width,
		/// Height, indexing and Resize.
		/// </summary>
		private readonly List<Area> _areas = new List<Area>();

        public bool AbsColumn { get; private set; }

        public bool AbsRow { get; private set; }

		/// <summary> Initializes a new instance of <see cref="ExcelRange">ExcelRange</see>. </summary>
		public ExcelRange()
		{
		}
		
		/// <summary> Initializes a new instance of <see cref="ExcelRange">ExcelRange</see>. </summary>
		/// <param name="range">The range sting in the format "A1:F2,B5:B9,G1" etc. </param>
		public ExcelRange(string range) 
			: this(range, ListSeparator)
		{
		}

		/// <summary> Initializes a new instance of <see cref="ExcelRange">ExcelRange</see>. </summary>
		/// <param name="range">The range sting in the format "A1:F2,B5:B9,G1" etc. </param>
		/// <param name="listSeparator">Separator used between ranges in this instance.</param>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Fixed Sonarlint error.")]
		public ExcelRange(string range, string listSeparator)
		{
			// An empty or null string leaves the range with no areas, so IsValid is false.
			FromString(range, listSeparator);
		}
		
		/// <summary> Initializes a new instance of <see cref="ExcelRange">ExcelRange</see>. </summary>
		/// <param name="sheetName">This range's worksheet name.</param>
		/// <param name="range">The range sting in the format "A1:F2,B5:B9,G1" etc. </param>
		/// <param name="listSeparator">Separator used between ranges in this instance.</param>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Fixed Sonarlint error.")]
		public ExcelRange(string sheetName, string range, string listSeparator)
		{
			FromString(range, listSeparator);
			// The sheet is set after parsing, so a sheet name inside the range text is not used.
			Sheet = sheetName;
		}
		
		/// <summary> Initializes a new instance of <see cref="ExcelRange">ExcelRange</see>. </summary>
		/// <param name="row">Row number In 1-based coordinates. </param>
		/// <param name="col">Column number In 1-based coordinates. </param>
		public ExcelRange(int row, int col)
		{
			// Area takes (x, y, width, height), so the column comes first.
			Area area = new Area(col, row, 1, 1);
			_areas.Add(area);
		}
		
		/// <summary> Initializes a new instance of <see cref="ExcelRange">ExcelRange</see>. </summary>
		/// <param name="src">Another <see cref="ExcelRange">ExcelRange</see> to copy. </param>
		private ExcelRange(ExcelRange src)
		{
			// Area is copied by value when added, so later edits to one list's entries do not
			// affect the other. The AbsRow and AbsColumn flags are not copied.
			_areas.AddRange(src._areas);
			Sheet = src.Sheet;
		}

		/// <summary> Initializes a new instance of <see cref="ExcelRange">ExcelRange</see>. </summary>
		/// <param name="r"><see cref="Area">Area</see> describing a range of cells. </param>
		private ExcelRange(Area r)
		{
			_areas.Add(r);
		}

		/// <summary>Gets or sets this range's worksheet name.</summary>
		/// <value>The sheet name.</value>
		public string Sheet { get; set; }

		/// <summary>Gets the A1 style address for this range, e.g, "Sheet1'!A2:D4".</summary>
		/// <value>The A1 style address.</value>
		public string Address => ToString();

		/// <summary>Gets the total count of cells in this range.</summary>
		/// <value>The cell count.</value>
		public int Count
		{
			get
			{
				int count = 0;

				for (int i = 0; i < _areas.Count; i++)
				{
					Area r = _areas[i];
					// Each area is summed on its own, so cells where areas overlap are counted
					// more than once.
					count += r.Width*r.Height;
				}

				return count;
			}
		}

		/// <summary>Gets the total count of rows in this range.</summary>
		/// <value>The row count.</value>
		public int RowCount
		{
			get
			{
				int count = 0;

				for (int i = 0; i < _areas.Count; i++)
				{
					Area r = _areas[i];
					count += r.Height;
				}

				return count;
			}
		}
		
		/// <summary>Gets the total count of columns in this range.</summary>
		/// <value>The column count.</value>
        public int ColumnCount
		{
			get
			{
				int count = 0;

			    for (int i = 0; i < _areas.Count; i++)
				{
					Area r = _areas[i];
					count += r.Width;
				}

				return count;
			}
		}
		
		/// <summary>Gets the number of areas in this range.</summary>
		/// <value>The area count.</value>
		public int Areas => _areas.Count;

		/// <summary>
		/// Gets the first row of this range in 1-based coordinates.
		/// </summary>
		/// <value>The first row.</value>
        public int Row => FirstArea.Top;

        /// <summary>
		/// Gets the first column of the range in 1-based coordinates.
		/// </summary>
		/// <value>The first column.</value>
        public int Column => FirstArea.Left;

        /// <summary>Gets a value indicating whether this instance is the entire sheet.</summary>
        public bool IsEntireSheet
		{
			get
			{
				// Only the first area is checked.
				if (IsValid)
					if (FirstArea.Y == 1)
						if (FirstArea.Height == MaxRows)
							return true;

				return false;
			}
		}

		/// <summary>Gets a value indicating whether this instance is entire rows.</summary>
		public bool IsEntireRows
		{
			get
			{
				// An area counts as entire rows when its X is 0. An empty range returns true here.
				for (int i = 0; i < _areas.Count; i++)
					if (_areas[i].X != 0)
						return false;
				
				return true;
			}
		}

		/// <summary>Gets a value indicating whether this instance is entire columns.</summary>
		public bool IsEntireColumns
		{
			get
			{
				// An area counts as entire columns when its Y is 0. An empty range also returns
				// true here.
				for (int i = 0; i < _areas.Count; i++)
					if (_areas[i].Y != 0)
						return false;
				
				return true;
			}
		}

		/// <summary>Gets a value indicating whether this instance is cells.</summary>
		public bool IsCells => !IsEntireSheet && !IsEntireRows && !IsEntireColumns;

		/// <summary>Gets a value indicating whether this instance is a single cell.</summary>
		public bool IsSingleCell => _areas.Count == 1 && IsCells;

		/// <summary>Gets a value indicating whether this instance is valid, i.e, not empty.</summary>
		public bool IsValid => _areas.Count > 0;

		/// <summary>
		/// Gets the entire rows.
		/// </summary>
		/// <example>
		/// If this range is $C1:F4,H7,Z42 then EntireRow returns $1:$4,$7,$42
		/// </example>
		/// <value>The entire rows.</value>
		public ExcelRange EntireRow => Clone().InternalEntireRow();

		/// <summary>
		/// Gets the entire columns.
		/// </summary>
		/// <example>
		/// If this range is $B2:C4,F1,D8:X99 then EntireColumn returns $B:$C,$F,$D:$X
		/// </example>
		/// <value>The entire columns.</value>
		public ExcelRange EntireColumn => Clone().InternalEntireColumn();

		/// <summary>Returns a reference to itself.</summary>
		public ExcelRange Rows => this;

		/// <summary>Returns a reference to itself.</summary>
		public ExcelRange Columns => this;

		/// <summary>
		/// Gets the first cell of the range.
		/// </summary>
		/// <value>The first cell.</value>
        public ExcelRange FirstCell => new ExcelRange(new Area(FirstArea.Left, FirstArea.Top, 1, 1));

        /// <summary>
		/// Gets the first column of the range.
		/// </summary>
		/// <value>The first column.</value>
        public ExcelRange FirstColumn => FirstCell;

        /// <summary>
		/// Gets the first row of the range.
		/// </summary>
		/// <value>The first row.</value>
        public ExcelRange FirstRow => FirstCell;

        /// <summary>
		/// Gets the range at the last column of the range.
		/// </summary>
		/// <value>The last column.</value>
        public ExcelRange LastColumn => LastCell;

        /// <summary>
		/// Gets the range at the last row of this range.
		/// </summary>
		/// <value>The last row.</value>
        public ExcelRange LastRow => LastCell;

        /// <summary>
		/// Gets the range at the last cell of this range.
		/// </summary>
		/// <value>The last row.</value>
        public ExcelRange LastCell => new ExcelRange(new Area(FirstArea.Right - 1, FirstArea.Bottom - 1, 1, 1));

        /// <summary>
		/// Gets the width of the first area of this range.
		/// </summary>
		/// <value>The width-</value>
        public int Width => (FirstArea.Left == 0) ? MaxColumns : FirstArea.Width;

        /// <summary>
		/// Gets the height of the first area of this range.
		/// </summary>
		/// <value>The height</value>
        public int Height => (FirstArea.Top == 0) ? MaxRows : FirstArea.Height;

        /// <summary>
		/// Gets a range at the offset of this range for row, column.
		/// </summary>
		/// <example>
		/// If this range is B4:C5 and row = 5 and column = 10, then the range will be H9:I10.
		/// </example>
        public ExcelRange this[int rowIndex, int colIndex]
		{
			get
			{
				// Indexes are 1-based, so [1,1] is the first cell of the first area. Area is a
				// value type, so the offset changes only this copy.
				var area = FirstArea; 
				area.Offset(colIndex - 1, rowIndex - 1);
				return new ExcelRange(area);
			}
		}

		/// <summary>
		/// Gets an enumeration of single cell ranges representing all cells within this range.
		/// </summary>
		/// <value>The cells.</value>
		public IEnumerable<ExcelRange> Cells
		{
			get
			{
				// Nothing is yielded for entire rows, entire columns or the entire sheet, since
				// enumerating them would produce millions of cells.
				if (IsCells)
					for (var i = 0; i < _areas.Count; i++)
					{
					    var rect = _areas[i];
						for (var y = rect.Y; y < rect.Bottom; y++)
							for (var x = rect.X; x < rect.Right; x++)
								yield return new ExcelRange(y, x);
					}
			}
		}

		/// <summary> 
		/// Returns a new instance of <see cref="ExcelRange">ExcelRange</see> with entire rows from starting index to specified number of rows.
		/// </summary>
		/// <param name="from"> First one based row number.</param>
		/// <param name="to">Last row number.</param>
		/// <returns>Entire rows from starting index to specified number of rows.</returns>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="TODO: Need to validate arguments")]
		public static ExcelRange FromRows(int from, int to)
		{
			// Column 0 marks the range as entire rows. For example, FromRows(3,5) has a height of
			// 3.
			Area area = new Area(0, from, MaxColumns, to - from + 1);
			return new ExcelRange(area);
		}

		/// <summary> 
		/// Returns a new instance of <see cref="ExcelRange">ExcelRange</see> with entire columns from starting index to specified number of columns.
		/// </summary>
		/// <param name="from"> First one based column index.</param>
		/// <param name="to">Last column number.</param>
		/// <returns>Entire columns from starting index to specified number of columns.</returns>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="TODO: Need to validate arguments")]
		public static ExcelRange FromColumns(int from, int to)
		{
			// Row 0 marks the range as entire columns.
			Area area = new Area(from, 0, (to - from) + 1, MaxRows);
			return new ExcelRange(area);
		}

		/// <summary>
		/// Returns true if address is a valid A1-style address.
		/// </summary>
		/// <param name="address">A string containing an address.</param>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="TODO: Need to validate arguments")]
		public static bool IsValidAddress(string address)
		{
			// A malformed address returns false.
			try
			{
				ExcelRange er = new ExcelRange(address);
				return er.IsValid;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		/// <summary> Adds the specified range to this instance.</summary>
		/// <param name="range">The range.</param>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="TODO: Need to validate arguments")]
		public void Add(string range)
		{
			Add(new ExcelRange(range));
		}
		
		/// <summary>Adds the specified range to this instance.</summary>
		/// <param name="range">The range.</param>
		public void Add(ExcelRange range)
		{
			// When this range is empty, the incoming areas are copied without trying to merge
			// them.
			if (_areas.Count == 0)
			{
				_areas.AddRange(range._areas);
				return;
			}

			for (int i = 0; i < range._areas.Count; i++)
			{
				bool added = false;
				Area otherRange = range._areas[i];

				for (int j = 0; j < _areas.Count; j++)
				{
					Area r = _areas[j];

					if (IsAdjacent(r, otherRange))
					{
						Area u = Area.Union(r, otherRange);

						int uc = u.Width*u.Height;
						int rc = r.Width*r.Height;
						int oc = otherRange.Width*otherRange.Height;
						
						// The union replaces the existing area only when it covers exactly the two
						// areas with no extra cells. This check rejects merging diagonal or offset
						// neighbours into a larger rectangle.
						if (rc + oc == uc)
						{
							_areas[j] = u;
							added = true;
							break;
						}
					}
				}

				// Areas that cannot be merged are appended as they are, and overlaps are not
				// removed.
				if (!added)
					_areas.Add(otherRange);
			}
		}
		
		/// <summary>This can be used to create ranges in campaign columns that don't exist.</summary>
		/// <remarks>If you want 2X3 (above), you can do Offset(-1,-1).Resize(2,3).</remarks>
		/// <param name="rowOffset">Row offset for first area</param>
		/// <param name="colOffset">Column offset for first area</param>
		/// <returns>this</returns>
		public ExcelRange Offset(int rowOffset, int colOffset)
		{
			return Clone().InternalOffset(rowOffset, colOffset);
		}

		/// <summary>
		/// Resizes this range.
		/// </summary>
		/// <param name="rowCount">New row count. Use -1 to leave height unchanged.</param>
		/// <param name="colCount">New column count. Use -1 to leave width unchanged.</param>
		/// <returns>this</returns>
		public ExcelRange Resize(int rowCount, int colCount)
		{
			return Clone().InternalResize(rowCount, colCount);
		}

		/// <summary>
		/// Inflate the range by row and column count. 
		/// </summary>
		/// <param name="rowCount"></param>
		/// <param name="colCount"></param>
		/// <exception cref="System.InvalidOperationException">It is illegal to inflate a range with multiple areas. 
		/// Use the Resize method instead and specify the starting coordinates. </exception>
		public ExcelRange Inflate(int rowCount, int colCount)
		{
			return Clone().InternalInflate(rowCount, colCount);
		}

		/// <summary>
		/// Union with the specified coordinates.
		/// </summary>
		/// <param name="row">Zero based row number.</param>
		/// <param name="column">Zero based column number.</param>
		public ExcelRange Union(int row, int column)
		{
			return Clone().InternalUnion(row, column);
		}

		/// <summary>
		/// Expand the range to include the specified 1 based coordinates. 
		/// If the coordinate was adjacent to an existing range, the range will be updated.
		/// </summary>
		/// <param name="row">Zero based row number</param>
		/// <param name="column">Zero based column number</param>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="TODO: Need to validate arguments")]
		public void Expand(int row, int column)
		{
			// Unlike Add, the union here is not checked for extra cells, so a diagonal neighbour
			// grows the area into a bounding rectangle.
			Area r = new Area(column, row, 1, 1);

			for (int i = 0; i < _areas.Count; i++)
			{
				Area r2 = _areas[i];

				if (IsAdjacent(r2, r))
				{					
					_areas[i] = Area.Union(r2, r);
					return;
				}
			}

			_areas.Add(r);
		}

		/// <summary> Determines whether the specified 1 based coordinate is within this range.</summary>
		/// <param name="row">Zero based row number</param>
		/// <param name="column">Zero based column number</param>
		/// <returns> True if this c is within this range; else false.</returns>
		public bool Contains(int row, int column)
		{
			foreach (Area r in _areas)
				if (r.Contains(column, row))
					return true;

			return false;
		}

		/// <summary>Determines whether this range intersects the specified range.</summary>
		/// <param name="er">The ExcelRange to test.</param>
		/// <returns>
		/// 	<c>True</c> if this range intersects the specified range; otherwise, <c>false</c>.
		/// </returns>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="TODO: Need to validate arguments")]
		public bool IntersectsWith(ExcelRange er)
		{
			Area r = er.FirstArea;

			foreach (Area r2 in _areas)
				if ((r2.IntersectsWith(r)))
					return true;

			return false;
		}
		
		/// <summary>
		/// Converts this range to an A1 style, e.g., Sheet1!A2:D4
		/// </summary>
		/// <returns>A1 style range string.</returns>
		public override string ToString()
		{
			// Text uses the static ListSeparator, so changing it affects every instance.
			return this.ToString(0, _areas.Count, false, ListSeparator);
		}

		/// <summary>Converts this range to an A1 style, e.g., Sheet1!A2:D4</summary>
		/// <param name="absoluteCoords">Use absolute coordinates (add dollar signs)</param>
		/// <returns>A1 style range string.</returns>
		public string ToString(bool absoluteCoords)
		{
			return this.ToString(0, _areas.Count, absoluteCoords, ListSeparator);
		}

		/// <summary>Converts this range to an A1 style, e.g., Sheet1!A2:D4</summary>
		/// <param name="listSeparator">List separator</param>
		/// <returns>A1 style range string.</returns>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="TODO: Need to validate arguments")]
		public string ToString(string listSeparator)
		{
			return this.ToString(0, _areas.Count, false, listSeparator);
		}

		/// <summary>Converts this range to an A1 style, e.g., Sheet1!A2:D4</summary>
		/// <param name="absoluteCoords">Use absolute coordinates (add dollar signs)</param>
		/// <param name="listSeparator">List separator</param>
		/// <returns>A1 style range string.</returns>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="TODO: Need to validate arguments")]
		public string ToString(bool absoluteCoords, string listSeparator)
		{
			return this.ToString(0, _areas.Count, absoluteCoords, listSeparator);
		}

		/// <summary>Converts this range to an A1 style, e.g., Sheet1!A2:D4</summary>
		/// <param name="startArea">Index of start area</param>
		/// <param name="length">Length of areas to include starting from StartArea</param>
		/// <returns>A1 style range string.</returns>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="TODO: Need to validate arguments")]
		public string ToString(int startArea, int length)
		{
			return this.ToString(startArea, length, false, ListSeparator);
		}

		/// <summary>Converts this range to an A1 style, e.g., Sheet1!A2:D4</summary>
		/// <param name="startArea">Index of start area</param>
		/// <param name="length">Length of areas to include starting from StartArea</param>
		/// <param name="absoluteCoords">Use absolute coordinates (add dollar signs)</param>
		/// <returns>A1 style range string.</returns>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="TODO: Need to validate arguments")]
		public string ToString(int startArea, int length, bool absoluteCoords)
		{
			return this.ToString(startArea, length, absoluteCoords, ListSeparator);
		}
    	
		/// <summary>Converts this range to an A1 style, e.g., Sheet1!A2:D4</summary>
		/// <param name="startArea">Index of start area</param>
		/// <param name="length">Length of areas to include starting from StartArea</param>
		/// <param name="absoluteCoords">Use absolute coordinates (add dollar signs)</param>
		/// <param name="listSeparator">List separator</param>
		/// <returns>A1 style range string.</returns>
		public string ToString(int startArea, int length, bool absoluteCoords, string listSeparator)
		{
			var sb = new StringBuilder();
			// The sheet name is quoted and repeated before every area.
			var s = string.IsNullOrEmpty(Sheet) ? string.Empty : "'" + Sheet + "'!";

			for (var i = 0; i < length; i++)
			{
				Area rect = _areas[startArea + i];

				// Areas that run past MaxRows or MaxColumns are skipped without any error. A
				// trailing separator may still appear if the last area is the one skipped.
				if (rect.Bottom <= MaxRows + 1 && rect.Right <= MaxColumns + 1)
				{
					sb.Append(s);
					sb.Append(ExcelAddress.ToRangeString(rect.Top, rect.Left, absoluteCoords, absoluteCoords));

					// Row 0 means entire columns, e.g. "B:D". Column 0 means entire rows, e.g.
					// "2:4".
					if (rect.Top == 0)
						sb.Append(':').Append(ExcelAddress.ToRangeString(0, rect.Right - 1, absoluteCoords,
							absoluteCoords));
					else if (rect.Left == 0)
						sb.Append(':').Append(ExcelAddress.ToRangeString(rect.Bottom - 1, 0, absoluteCoords,
							absoluteCoords));
					else if (rect.Width > 1 || rect.Height > 1)
						sb.Append(':').Append(ExcelAddress.ToRangeString(rect.Bottom - 1, rect.Right - 1, absoluteCoords,
							absoluteCoords));

					if (i < length - 1)
						sb.Append(listSeparator);
				}
			}

			return sb.ToString();
		}

		/// <summary>Gets the first Rectangle.</summary>
		/// <value>The first area.</value>
		private Area FirstArea
		{
			// Throws ArgumentOutOfRangeException when there are no areas, and so does every member
			// that reads it.
			get => _areas[0];
            set => _areas[0] = value;
        }

        /// <summary> Modifies all of the rows in this range (merges like ranges)</summary>
		private ExcelRange InternalEntireRow()
		{
			for (var i = 0; i < _areas.Count; i++)
			{
				var r = _areas[i];
				r.X = 0;
				r.Width = MaxColumns;
				_areas[i] = r;
			}

			return this;
		}

		/// <summary> Modifies all of the Columns in this range (merges like ranges)</summary>
		private ExcelRange InternalEntireColumn()
		{
			for (var i = 0; i < _areas.Count; i++)
			{
				var r = _areas[i];
				r.Y = 0;
				r.Height = MaxRows;
				_areas[i] = r;
			}

			return this;
		}

		/// <summary>Inflate the range by the specified row and column counts about its center point.</summary>
		/// <param name="rowCount">Number of rows to add.</param>
		/// <param name="colCount">Number of columns to add.</param>
		/// <exception cref="InvalidOperationException">It is illegal to inflate the range if it contains more than one area.</exception>
		private ExcelRange InternalInflate(int rowCount, int colCount)
		{
			if (_areas.Count > 1)
				throw new InvalidOperationException("Cannot inflate range with multiple areas.");
			
			Area r = FirstArea;
			r.Inflate(colCount, rowCount);
			FirstArea = r;

			return this;
		}

		/// <summary> Offset this range by the specified number of rows and columns in 1 based coordinates.</summary>
		/// <param name="rowOffset">Number of rows to offset.</param>
		/// <param name="colOffset">Number of columns to offset.</param>
		private ExcelRange InternalOffset(int rowOffset, int colOffset)
		{
			if ((rowOffset != 0) || (colOffset != 0))
			{
				for (var i = 0; i < _areas.Count; i++)
				{
					// offset each area, but make sure it doesn't go off the edge.
					Area r = _areas[i];
					r.Offset(colOffset, rowOffset);
					// Areas are clamped so they never start before row 1 or column 1, except that a
					// 0 marking entire rows or columns is kept. The size is kept, so the far edge
					// moves in toward the origin.
					r.Y = (_areas[i].Y == 0) ? 0 : Math.Max(r.Top, 1);
					r.X = (_areas[i].X == 0) ? 0 : Math.Max(r.Left, 1);
					_areas[i] = r;
				}
			}
			return this;
		}

		/// <summary> Resize the first range </summary>
		/// <param name="rowCount">
		/// Set the <see cref="Area">Area.Height</see>.
		/// If value is less than zero, Rowcount is unchanged. </param>
		/// <param name="colCount">Set the <see cref="Area">Area.Width</see>.
		/// If value is less than zero, Colcount is unchanged. </param>
		/// <example>
		/// What is the range C3:D4 when Resize (8,7) is applied?  
		/// Answer: C3:I10
		/// </example>
		/// <exception cref="InvalidOperationException">It is illegal to resize a range containing more than one range at a time since it is unclear how the other ranges should be resized. 
		/// Use the EntireRow or EntireColumn properties to create a new (single range) range instead.</exception>
		private ExcelRange InternalResize(int rowCount, int colCount)
		{
			if (_areas.Count > 1)
				throw new InvalidOperationException("Cannot resize range with multiple areas.");
			
			Area r = FirstArea;

			if (colCount > 0)
				r.Width = Math.Min(colCount, MaxColumns - r.Left);
			
			if (rowCount > 0)
				r.Height = Math.Min(rowCount, MaxRows - r.Top);

			FirstArea = r;
			
			return this;
		}

		/// <summary> Union with the specified coordinates. </summary>
		/// <param name="row">Zero based row number. </param>
		/// <param name="column">Zero based column number. </param>
		private ExcelRange InternalUnion(int row, int column)
		{
			Area r = new Area(column, row, 1, 1);

			for (var i = 0; i < _areas.Count; i++)
			{
				// The cell is added only when no existing area contains it, and it is never merged
				// into a neighbour.
				if (_areas[i].Contains(r))
					return this;
			}

			_areas.Add(r);
			return this;
		}

		/// <summary> Initialize this instance from a string. </summary>
		/// <param name="range">Range address</param>
		/// <param name="listSeparator">List Separator</param>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="TODO: Need to validate arguments")]
		private void FromString(string range, string listSeparator)
		{
			_areas.Clear();
			if (!string.IsNullOrEmpty(range))
			{
				try
				{
					// The two flags are a rough guess from where "$" appears. A "$" at the start
					// means an absolute column, and any "$" after the first character means an
					// absolute row.
					if (range.StartsWith("$"))
						AbsColumn = true;

					if (range.LastIndexOf('$') > 0)
						AbsRow = true;

					// This supports ranges in the format <start cell>:<end cell>, etc. For example A1:C10,D2,G1:G10.
					range = range.Replace("$", string.Empty).ToUpper();
					// Only the first character of the separator is used for splitting.
					var areas = range.Split(listSeparator[0]);
					
					for (var i = 0; i < areas.Length; i++)
					{
						var rangePair = areas[i].Split(':');
						var start = GetCell(rangePair[0]);
						var end = (rangePair.Length == 2) ? GetCell(rangePair[1]) : start;
						// A reversed pair such as "C3:A1" gives a negative size, which
						// IsValidRange then rejects.
						var rect = new Area(start.Column, start.Row, (end.Column - start.Column) + 1, (end.Row - start.Row) + 1);

						// Invalid parts are dropped without any error, so the area count can be
						// lower than the number of parts.
						if (IsValidRange(rect))
							_areas.Add(rect);
					}
				}
				catch
				{
					// Any exception inside the try block is rethrown as ArgumentException with the
					// cleaned, uppercased text, and the original exception is lost.
					throw new ArgumentException(range + " is not a valid address.");
				}
			}
		}

		/// <summary> Determines whether range is valid. </summary>
		/// <param name="rect">Range rectangle</param>
		/// <returns> 
		/// <c>True</c> if the range is valid; otherwise, <c>false</c>.
		/// </returns>
		private static bool IsValidRange(Area rect)
		{
			// Position and Size are used here but are not declared on Area in this file.
			if (rect.Position.IsEmpty)
				return false;
			
			if (rect.Size.IsEmpty)
				return false;

			if ((rect.Width < 0) || (rect.Height < 0))
				return false;
			
			// An area must overlap the sheet bounds starting from origin 0, so it is kept if any
			// part of it lies on the sheet.
			Area test = new Area(0, 0, MaxColumns, MaxRows);
			return rect.IntersectsWith(test);
		}

		/// <summary> Determines the zero based row and column numbers - BA24 => 23, 77 Rename to Position </summary>
		/// <param name="range">Cell address</param>
		/// <returns>Position</returns>
		public static Position GetCell(string range)
		{
			var i = ExcelAddress.GetRowIndex(range);
			var row = 0;

			// Text without digits gives row 0, e.g. "C" means an entire column.
			if (i < range.Length)
				int.TryParse(range.Substring(i), out row);

			var column = (i > 0) ? ExcelAddress.StringToIndex(range.Substring(0, i)) : 0;
			
			// Position takes (row, column). Both values come out 1-based despite the summary, e.g.
			// "BA24" gives row 24, column 53.
			return new Position((row < 0) ? 0 : row, column < 0 ? 0 : column);
		}

		/// <summary>Determines if 2 areas are adjacent.</summary>
		/// <param name="r1">First range.</param>
		/// <param name="r2">Second range.</param>
		/// <returns>True if the ranges are adjacent; otherwise, false.</returns>
		private static bool IsAdjacent(Area r1, Area r2)
		{
			// Subtracting the far edge minus one leaves 0 or 1 for touching or near areas. The dy
			// term is measured the same way, from the top edge to the bottom edge.
			int dx = Math.Abs(r2.Left - r1.Right + 1);
			int dy = Math.Abs(r2.Top - r1.Bottom + 1);

			return (Math.Max(dx, dy) < 2);
		}

		/// <summary>Returns a copy of this instance.</summary>
		/// <returns>The copy.</returns>
		public ExcelRange Clone()
		{
            return new ExcelRange(this);
		}
		
		object ICloneable.Clone()
		{
			return Clone();
		}

	}
}
