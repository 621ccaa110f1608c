using WelraTro.Toolkit;
using WelraTro.Toolkit.Collections.Generic;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Serialization;
using WelraTro.Reporting.Report.Excel;
using WelraTro.Reporting.Rql;

namespace WelraTro.Reporting.Report.Definition
{
	/// <summary>
	/// A list of <see cref="DefinitionItem">DefinitionItems</see>.
	/// </summary>
	[XmlRoot("DefinitionItems")]
	[DebuggerDisplay("{DebuggerDisplay, nq}")]
	public class DefinitionItemCollection : NamedList<DefinitionItem>
	{
		/// <summary>
		/// Creates a new instance of this class using it's default constructor.
		/// Required for building serializable class.
		/// </summary>
		public DefinitionItemCollection()
		{
		}

		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		/// <param name="dicSource">List of <see cref="DefinitionItem">DefinitionItems</see> to use.</param>
		public DefinitionItemCollection(IEnumerable<DefinitionItem> dicSource)
		{
			// Each source item is copied, so later edits to this collection never touch the
			// caller's items.
			foreach (DefinitionItem di in dicSource)
			{
				base.Add(new DefinitionItem(di));
			}
			// Sorting also rewrites every item's Index, so indexes match positions from the start.
			this.InternalSort();
		}

		/// <summary>
		/// <inheritdoc />
		/// This method also supports the <see cref="DefinitionItemType.Report" /> and will add the
		/// <paramref name="item" /> to the front if the <see cref="InternalList" /> does not already
		/// have a <see cref="SheetItem" />. Otherwise the new item replaces the existing
		/// one.
		/// </summary>
		/// <param name="item"><inheritdoc /></param>
		protected override void InternalAdd(DefinitionItem item)
		{
			// A Report item never goes through the normal add path; it is routed to SheetItem,
			// which keeps it at position 0 or replaces the one already there.
			if (item.Type == DefinitionItemType.Report)
			{
				this.SheetItem = item;
			}
			else
			{
				base.InternalAdd(item);
			}
		}

		/// <summary>
		/// Deserializes the given <seealso cref="string"/> into a <seealso cref="DefinitionItemCollection"/>.
		/// </summary>
		/// <param name="s"><inheritdoc cref="XmlUtils.DeserializeFromString{T}"/></param>
		/// <returns>The deserialized <seealso cref="DefinitionItemCollection"/>.</returns>
		/// <exception cref="InvalidOperationException"><inheritdoc cref="XmlUtils.DeserializeFromString{T}"/></exception>
		/// <exception cref="ArgumentException"><inheritdoc cref="XmlUtils.DeserializeFromString{T}"/></exception>
		public new static DefinitionItemCollection Deserialize(string s)
		{
			DefinitionItemCollection c = XmlUtils.DeserializeFromString<DefinitionItemCollection>(s);
			// Deserialized items arrive in document order, and Sort renumbers Index to match list
			// positions.
			c.Sort();
			return c;
		}

		/// <summary>
		/// Sorts the list by type from top-left to bottom-right like at OfficeOpenXml.
		/// </summary>
		/// <remarks>
		/// This method might be called by system functions.
		/// </remarks>
		public override void Sort()
		{
			this.InternalSort();
		}

		private void InternalSort()
		{
			DefinitionItem[] sorted = this.InternalList.ToArray();
			// Order: by type, then start ascending, then end descending, so an enclosing group
			// sorts before the groups nested in it, then row, then column. For example, rows 2..9
			// come before rows 2..4, which come before rows 5..6.
			ArrayUtils.InsertSort(sorted, (g1, g2) =>
			{
				int result = 0;
				result = (int)g1.Type - (int)g2.Type;
				if (result != 0)
					return result;
				result = g1.Bounds.From - g2.Bounds.From;
				if (result != 0)
					return result;
				// The operands are reversed on purpose so that the wider range wins ties on From.
				result = g2.Bounds.To - g1.Bounds.To;
				if (result != 0)
					return result;
				result = g1.Row - g2.Row;
				if (result != 0)
					return result;
				return g1.Column - g2.Column;
			});
			// Index must equal the list position; Insert and the lookups by index rely on this.
			for (int di = 0; di < sorted.Length; di++)
			{
				sorted[di].Index = di;
			}
			// The list is rebuilt from the sorted array instead of being sorted in place, which
			// keeps adds going through the base list.
			base.Clear();
			base.AddRange(sorted);
		}

		/// <summary>
		/// Removes all group and selection items which are within the used bounds of rows and columns defined in <paramref name="bounds">bounds</paramref>.
		/// </summary>
		/// <param name="bounds"></param>
		public void RemoveByBounds(ItemBounds bounds)
		{
			// Iterating backwards keeps the remaining indexes valid while items are removed. Item
			// Index values are not renumbered here.
			for (int index = base.Count - 1; index >= 0; --index)
			{
				if (bounds.Contains(this[index].Bounds, true))
					base.RemoveAt(index);
			}
		}

		/// <summary>
		/// Validates the filter groups of all <see cref="SelectionElement">SelectionElements</see> in the collection.
		/// </summary>
		public void Validate()
		{
			foreach (DefinitionItem di in this)
			{
				foreach (SelectionElement se in di.SelectionElements)
				{
					se.FilterGroups.Validate();
					// Assigning the property to itself makes its setter run again after the filter
					// groups were validated.
					se.LookupDriven = se.LookupDriven;
				}
			}
		}

		/// <summary>
		/// Gets the <see cref="ItemBounds">bounds</see> of all rows from all
		/// <see cref="DefinitionItem">DefinitionItems</see> in this collection.
		/// </summary>
		/// <remarks>
		/// This methods shall be replaced with something faster if performance
		/// requires so. But let's keep it simple until then.
		/// </remarks>
		public ItemBounds UsedRows
		{
			get
			{
				ItemBounds bounds = null;
				foreach (DefinitionItem row in this.AllRows)
				{
					if (bounds == null)
					{
						// Column -1 marks a row-only range. The first row group seeds the range,
						// and later rows only extend the end, because sorting puts the smallest
						// From first.
						bounds = new ItemBounds(DefinitionItemType.Row, row.Bounds.From, -1, row.Bounds.Size);
						continue;
					}

					if (bounds.To < row.Bounds.To)
					{
						bounds.Size = row.Bounds.To - bounds.From + 1;
					}
				}

				// Cells can lie outside every row group, so they may widen the range on either
				// side. The result is null when there are neither rows nor cells.
				foreach (DefinitionItem cell in this.AllCells)
				{
					if (bounds == null)
					{
						bounds = new ItemBounds(DefinitionItemType.Row, cell.Bounds.Row, -1, 1);
						continue;
					}

					if (bounds.To < cell.Bounds.Row)
					{
						bounds.Size = cell.Bounds.Row - bounds.From + 1;
					}
					else if (bounds.From > cell.Bounds.Row)
					{
						// Extending upward keeps To fixed: the new size is the old To minus the
						// new start, plus 1. For example, range 5..9 and a cell in row 2 gives
						// size 8, spanning 2..9.
						bounds.Size = bounds.To - cell.Bounds.Row + 1;
						bounds.Column = -1;
						bounds.Row = cell.Bounds.Row;
					}
				}

				return bounds;
			}
		}

		/// <summary>
		/// Gets the <see cref="ItemBounds">bounds</see> of all columns from all
		/// <see cref="DefinitionItem">DefinitionItems</see> in this collection.
		/// </summary>
		/// <remarks>
		/// This methods shall be replaced with something faster if performance
		/// requires so. But let's keep it simple until then.
		/// </remarks>
		public ItemBounds UsedColumns
		{
			get
			{
				ItemBounds bounds = null;
				foreach (DefinitionItem column in this.AllColumns)
				{
					if (bounds == null)
					{
						// Row -1 marks a column-only range, mirroring UsedRows.
						bounds = new ItemBounds(DefinitionItemType.Column, -1, column.Bounds.From, column.Bounds.Size);
						continue;
					}

					if (bounds.To < column.Bounds.To)
					{
						bounds.Size = column.Bounds.To - bounds.From + 1;
					}
				}

				foreach (DefinitionItem cell in this.AllCells)
				{
					if (bounds == null)
					{
						bounds = new ItemBounds(DefinitionItemType.Column, -1, cell.Bounds.Column, 1);
						continue;
					}

					if (bounds.To < cell.Bounds.Column)
					{
						bounds.Size = cell.Bounds.Column - bounds.From + 1;
					}
					else if (bounds.From > cell.Bounds.Column)
					{
						// Growing leftward keeps the old To and moves the start to the cell's
						// column.
						bounds.Size = bounds.To - cell.Bounds.Column + 1;
						bounds.Column = cell.Bounds.Column;
						bounds.Row = -1;
					}
				}

				return bounds;
			}
		}

		/// <summary>
		/// Gets all rows from all <see cref="DefinitionItem">DefinitionItems</see> in this collection.
		/// </summary>
		public IEnumerable<DefinitionItem> AllRows
		{
			get
			{
				return this.InternalList.FindByType(DefinitionItemType.Row);
			}
		}

		/// <summary>
		/// Gets all columns from all <see cref="DefinitionItem">DefinitionItems</see> in this collection.
		/// </summary>
		public IEnumerable<DefinitionItem> AllColumns
		{
			get
			{
				return this.InternalList.FindByType(DefinitionItemType.Column);
			}
		}

		/// <summary>
		/// Gets all cells from all <see cref="DefinitionItem">DefinitionItems</see> in this collection.
		/// </summary>
		public IEnumerable<DefinitionItem> AllCells
		{
			get
			{
				return this.InternalList.FindByType(DefinitionItemType.Cell);
			}
		}

		/// <summary>
		/// Gets or sets the sheet item of this definition. If no item with
		/// <see cref="DefinitionItemType.Report"/> exists a new one with
		/// <see cref="ItemBounds"/> <c>0:0@0x0</c> will be created and inserted at the first
		/// position. Returns a sheet item with <c>0:0@0x0</c> if no such item exists.
		/// </summary>
		public DefinitionItem SheetItem
		{
			get
			{
				DefinitionItem result = null;
				if (base.Count > 0)
				{
					result = this[0];
				}

				// The getter can modify the collection: if position 0 is not a Report item, it
				// inserts a new empty one there.
				if (result == null || result.Type != DefinitionItemType.Report)
				{
					result = new DefinitionItem(new ItemBounds(DefinitionItemType.Report, 0, 0, 0));
					this.Insert(0, result);
				}

				return result;
			}
			set
			{
				if (value.Type != DefinitionItemType.Report)
				{
					throw new ArgumentException("Invalid DefinitionItemType.");
				}

				// Position 0 is reserved for the Report item, which is replaced in place when
				// present and inserted otherwise.
				if (base.Count == 0 || this[0].Type != DefinitionItemType.Report)
				{
					this.Insert(0, value);
				}
				else
				{
					this[0] = value;
				}
			}
		}

		/// <summary>
		/// <inheritdoc cref="List{T}.Insert"/> Additionally adjusting <see cref="DefinitionItem.Index"/>
		/// of <see cref="DefinitionItem">DefinitionItems</see> whose indexes do change by this operation.
		/// </summary>
		/// <param name="index"><inheritdoc cref="List{T}.Insert"/></param>
		/// <param name="item"><inheritdoc cref="List{T}.Insert"/></param>
		public override void Insert(int index, DefinitionItem item)
		{
			// Items from index onward move up one, so their Index is bumped before the insert to
			// stay equal to their new position.
			for (int i = index; i < base.Count; i++)
				this[i].Index = i + 1;
			base.Insert(index, item);
		}

		#region Item Finding

		/// <summary>
		/// Finds and returns the row group at the specified <paramref name="rowIndex" />.
		/// </summary>
		/// <param name="rowIndex">0-based <see cref="DefinitionItem">row-item-index</see> in excel sheet.</param>
		/// <returns>The <see cref="DefinitionItem" /> in excel sheet, or a null reference.</returns>
		/// <remarks>
		/// If two groups exist at the same row index, the last one will be the one getting returned.
		/// </remarks>
		public DefinitionItem FindRow(int rowIndex)
		{
			// Matches come in sorted order, with the widest enclosing group first, so the last
			// match is the innermost group.
			return this.FindRows(rowIndex).LastOrDefault();
		}

		/// <summary>
		/// Finds and returns all row <see cref="DefinitionItem">DefinitionItems</see> at the specified
		/// <paramref name="rowIndex" />.
		/// </summary>
		/// <param name="rowIndex">0-based row-item-index in excel sheet.</param>
		/// <returns></returns>
		public IEnumerable<DefinitionItem> FindRows(int rowIndex)
		{
			return this.FindRows(rowIndex, 1, false);
		}

		/// <summary>
		/// Finds and returns all rows with rowIndex until rowIndex+size exactSearch false
		/// or all rows fitting into rowIndex until rowIndex+size if exact is set to true.
		/// </summary>
		/// <param name="rowIndex"></param>
		/// <param name="size"></param>
		/// <param name="exactSearch"></param>
		/// <returns></returns>
		public IEnumerable<DefinitionItem> FindRows(int rowIndex, int size, bool exactSearch)
		{
			// With exactSearch false, this returns groups whose bounds contain the probe range;
			// with true, it returns groups lying inside it.
			ItemBounds ib = new ItemBounds(DefinitionItemType.Row, rowIndex, default(int), size);
			return exactSearch ? this.GetItemsExact(DefinitionItemType.Row, ib) : this.GetItems(DefinitionItemType.Row, ib);
		}

		/// <summary>
		/// Finds and returns the column group at the specified columnIndex.
		/// </summary>
		/// <param name="columnIndex">0-based column-item-index in excel sheet.</param>
		/// <returns><see cref="DefinitionItem">DefinitionItems</see> in excel sheet.</returns>
		/// <remarks>
		/// If two groups exist at the same column index, the last one will be the one getting returned.
		/// </remarks>
		public DefinitionItem FindColumn(int columnIndex)
		{
			return this.FindColumns(columnIndex).LastOrDefault();
		}

		/// <summary>
		/// Finds and returns all column <see cref="DefinitionItem">DefinitionItems</see> at the specified
		/// <paramref name="columnIndex" />.
		/// </summary>
		/// <param name="columnIndex">0-based column-item-index in excel sheet.</param>
		/// <returns></returns>
		public IEnumerable<DefinitionItem> FindColumns(int columnIndex)
		{
			return this.FindColumns(columnIndex, 1, false);
		}

		/// <summary>
		/// Finds and returns all columns with columnIndex until columnIndex+size exactSearch false
		/// or all columns fitting into columnIndex until columnIndex+size if exact is set to true.
		/// </summary>
		/// <param name="columnIndex"></param>
		/// <param name="size"></param>
		/// <param name="exactSearch"></param>
		/// <returns></returns>
		public IEnumerable<DefinitionItem> FindColumns(int columnIndex, int size, bool exactSearch)
		{
			ItemBounds ib = new ItemBounds(DefinitionItemType.Column, 0, columnIndex, size);
			return exactSearch ? this.GetItemsExact(DefinitionItemType.Column, ib) : this.GetItems(DefinitionItemType.Column, ib);
		}

		/// <summary>
		/// Returns all items that make use of a user parameter.
		/// </summary>
		/// <param name="name"><see cref="ParameterReference.Name">Name</see> of the parameter to find.</param>
		/// <returns></returns>
		public ExpressionInfoCollection FindParameterUse(string name)
		{
			ExpressionInfoCollection list = new ExpressionInfoCollection();
			foreach (DefinitionItem di in this)
			{
				di.Elements.FindParameterUse(name, list);
			}
			return list;
		}

		/// <summary>
		/// Returns all items that make use of a user parameter.
		/// </summary>
		/// <param name="name"><see cref="ParameterReference.Name">Name</see> of the parameter to find.</param>
		/// <returns></returns>
		public int FindGetParameterUse(string name)
		{
			return this.Sum(item => item.Elements.FindGetParameterEntries(name));
		}

		/// <summary>
		/// Returns all metaParameters that make use of a user parameter.
		/// </summary>
		/// <param name="name"><see cref="ParameterReference.Name">Name</see> of the parameter to find.</param>
		/// <returns></returns>
		public IEnumerable<MetaParameterItem> FindParameterUseInMetaParameters(string name)
		{
			string parameterToken = ExpressionTokens.GetParameterToken(name, false);
			foreach (DefinitionItem reportItem in this.Where(x => x.Type == DefinitionItemType.Report))
			{
				// Only formulas equal to the bare token are yielded. A formula that merely
				// contains the token selects its group but is itself skipped.
				var metaParametersGroups = reportItem.MetaParameters.Where(x => x.Parameters.Any(y => !y.Formula.IsNullOrEmpty() && y.Formula.Contains(parameterToken)));
				foreach (var metaParameterItemGroup in metaParametersGroups)
				{
					var row = metaParameterItemGroup.Parameters.Where(p => p.Formula == parameterToken);
					foreach (var metaParameterItem in row)
					{
						yield return metaParameterItem;
					}
				}
			}
		}

		/// <summary>
		/// Returns the name of all parameters that are beeing used by selections and group formulas.
		/// </summary>
		/// <returns></returns>
		public string[] FindParametersInUse()
		{
			HashSet<string> temp = new HashSet<string>();
			foreach (DefinitionItem di in this)
			{
				di.Elements.FindParametersInUse(temp);
			}

			string[] result = new string[temp.Count];
			temp.CopyTo(result);
			return result;
		}

		/// <summary>
		/// Returns the <see cref="DefinitionItem">DefinitionItems</see> containing the
		/// specified <paramref name="cellItem" />.
		/// </summary>
		/// <param name="cellItem"></param>
		/// <returns></returns>
		public IEnumerable<DefinitionItem> FindContaining(DefinitionItem cellItem)
		{
			if (cellItem.Type != DefinitionItemType.Cell)
			{
				throw new ArgumentException("Item is not a cell", nameof(cellItem));
			}
			// Any non-cell item that contains the cell is returned, including the Report item when
			// its bounds contain it.
			return this.Where(item => item.Type != DefinitionItemType.Cell && item.Bounds.Contains(cellItem.Bounds, true));
		}

		/// <summary>
		/// Determines whether in this <see cref="DefinitionItemCollection" /> is minimum one
		/// item with the searched <paramref name="type" />.
		/// </summary>
		/// <param name="type">Type of <see cref="DefinitionItem" />.</param>
		/// <returns></returns>
		public bool ContainsType(DefinitionItemType type)
		{
			return this.InternalList.Any(di => di.Type == type);
		}

		#endregion Item Finding

		private IEnumerable<DefinitionItem> GetItems(DefinitionItemType type, ItemBounds ib)
		{
			foreach (DefinitionItem di in this.InternalList.FindByType(type))
			{
				if (di.Bounds.Contains(ib))
				{
					yield return di;
				}
			}
		}

		private IEnumerable<DefinitionItem> GetItemsExact(DefinitionItemType type, ItemBounds ib)
		{
			foreach (DefinitionItem di in this.InternalList.FindByType(type))
			{
				if (ib.Contains(di.Bounds))
				{
					yield return di;
				}
			}
		}

		#region Columns<->Rows Link Methods

		/// <summary>
		/// Get specified row for this column
		/// </summary>
		/// <param name="columnGroup"></param>
		/// <returns></returns>
		public bool HasRow(int columnGroup)
		{
			// The argument is a position in this list and not a sheet column. Negative values mean
			// "no group" and return false.
			if (columnGroup < 0)
				return false;

			int col = this[columnGroup].Column;
			// Row -1 only matches no row, so this selects the cells in this column that have no
			// storage or have selections.
			var cells = this.InternalList.FindCells(-1, col);
			return cells.Any(item => this.FindRow(item.Row) != null);
		}

		/// <summary>
		/// Get specified row for this column
		/// </summary>
		/// <param name="rowGroup"></param>
		/// <returns></returns>
		public bool HasColumn(int rowGroup)
		{
			if (rowGroup < 0)
				return false;

			int row = this[rowGroup].Row;
			var cells = this.InternalList.FindCells(row, -1);
			return cells.Any(item => this.FindColumn(item.Column) != null);
		}

		private delegate IEnumerable<DefinitionItem> LookupFunction(int index);

		/// <summary>
		/// Only row and column items have a range lookup. Other types get null, which callers treat
		/// as "no hierarchy".
		/// </summary>
		private LookupFunction RangeLookup(DefinitionItem item)
		{
			return RangeLookup(item.Type);
		}

		private LookupFunction RangeLookup(DefinitionItemType type)
		{
			switch (type)
			{
				case DefinitionItemType.Column:
					return this.FindColumns;
				case DefinitionItemType.Row:
					return this.FindRows;
				default:
					return null;
			}
		}

		/// <summary>
		/// Returns the <see cref="DefinitionItem">DefinitionItems</see> corresponding
		/// <see cref="DefinitionItemCollection" /> parent tree node using the
		/// <paramref name="itemIndex">index of the item group</paramref>.
		/// </summary>
		/// <param name="itemIndex">Index of the item.</param>
		/// <returns></returns>
		public DefinitionItem GetParent(int itemIndex)
		{
			return this.GetParent(this[itemIndex]);
		}

		/// <summary>
		/// Returns the corresponding <see cref="DefinitionItem" /> parent tree node using the
		/// <paramref name="item">given item</paramref>.
		/// </summary>
		/// <param name="item">Given item.</param>
		/// <returns></returns>
		public DefinitionItem GetParent(DefinitionItem item)
		{
			switch (item.Type)
			{
				case DefinitionItemType.Cell:
					// A cell's parent is the innermost column group over its column, and row
					// groups are not considered.
					return this.FindColumn(item.Column);
				case DefinitionItemType.Column:
					// Matches are sorted from outer to inner, so the item just before this one at
					// its start index is its direct parent.
					return this.GetPredecessor(this.FindColumns(item.Bounds.From), item);
				case DefinitionItemType.Row:
					return this.GetPredecessor(this.FindRows(item.Bounds.From), item);
				default:
					return null;
			}
		}

		/// <summary>
		/// Returns true if given item has an child.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool HasChildren(DefinitionItem item)
		{
			LookupFunction hierarchy = RangeLookup(item);
			if (hierarchy == null)
				return false;

			// Every index inside the item is probed, because a child may start anywhere within its
			// bounds.
			foreach (int bound in item.Bounds)
			{
				if (GetFollower(hierarchy(bound), item) != null)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Returns childs of given item as array.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public IEnumerable<DefinitionItem> GetChildren(DefinitionItem item)
		{
			LookupFunction hierarchy = RangeLookup(item.Type);
			if (hierarchy == null)
				yield break;

			// After a child is found, the scan jumps past its end, so each direct child is
			// returned once and grandchildren are skipped.
			for (int i = item.Bounds.From; i <= item.Bounds.To; )
			{
				DefinitionItem @out = GetFollower(hierarchy(i), item);
				if (@out == null)
				{
					i++;
					continue;
				}

				yield return @out;
				i = @out.Bounds.To + 1;
			}
		}

		/// <summary>
		/// Returns all items of a specified type not located within another item.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public IEnumerable<DefinitionItem> GetRoots(DefinitionItemType type)
		{
			// Because items are sorted by From, an item starting past the last root's end lies
			// outside it. Edge starts at -1 so that an item starting at index 0 can be a root.
			int edge = -1;
			foreach (DefinitionItem di in this.InternalList.FindByType(type))
			{
				if (di.Bounds.From > edge)
				{
					yield return di;
					edge = di.Bounds.To;
				}
			}
		}

		private DefinitionItem GetPredecessor(IEnumerable<DefinitionItem> items, DefinitionItem item)
		{
			// For rows, the Report item acts as the outermost parent; columns have no such root.
			DefinitionItem predecessor = item.Type == DefinitionItemType.Row ? InternalList.FindByType(DefinitionItemType.Report).FirstOrDefault() : null;
			foreach (DefinitionItem di in items)
			{
				// Reference equality is used here. If the item is not in the list, the innermost
				// match is returned.
				if (di == item)
					return predecessor;

				predecessor = di;
			}
			return predecessor;
		}

		private DefinitionItem GetFollower(IEnumerable<DefinitionItem> items, DefinitionItem item)
		{
			// The element after the item in outer-to-inner order is the next nested group at that
			// index.
			return items.AfterOrDefault(item);
		}

		#endregion Columns<->Rows Link Methods
	}
}
