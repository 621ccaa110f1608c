using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WelraTro.Toolkit;
using WelraTro.Reporting.Report.Excel;
using WelraTro.Reporting.Rql;

namespace WelraTro.Reporting.Report.Definition
{
	/// <summary>
	/// Queries over definition items that also work on plain sequences, not only on
	/// DefinitionItemCollection.
	/// </summary>
	public static class DefinitionItemExtensions
	{
		/// <summary>
		/// Gets a reporting <see cref="Area"/> object that gets the dimensions of the <see cref="DefinitionItem"/>s used bounds.
		/// </summary>
		/// <returns>An Area instance.</returns>
		public static Area GetUsedRange(this IReadOnlyCollection<DefinitionItem> items)
		{
			ItemBounds[] itemBounds = items.Select(i => i.Bounds).ToArray();
			// Only bounds with a Row or Column greater than 0 count toward the area. When none
			// qualify, a default bounds is used, so Min and Max do not throw on empty input.
			ItemBounds[] rowBounds = itemBounds.Where(b => b.Row > 0).DefaultIfEmpty(new ItemBounds()).ToArray();
			ItemBounds[] columnBounds = itemBounds.Where(b => b.Column > 0).DefaultIfEmpty(new ItemBounds()).ToArray();
			int rowMin = rowBounds.Min(b => b.Row);
			int columnMin = columnBounds.Min(b => b.Column);
			int rowMax = rowBounds.Max(b => Math.Max(b.To, b.Row));
			int columnMax = columnBounds.Max(b => Math.Max(b.To, b.Column));
			// Cell references may point beyond the groups, so they can only enlarge the maximum.
			var refs =items.SelectMany(i => i.References).ToArray();
			if (refs.Length > 0)
			{
				rowMax = Math.Max(rowMax, refs.Max(r => r.Row));
				columnMax = Math.Max(columnMax, refs.Max(r => r.Column));
			}

			// Width and height are max minus min, without +1. For example, columns 3..7 give a
			// width of 4.
			return new Area(columnMin, rowMin, columnMax - columnMin, rowMax - rowMin);
		}

		/// <summary>
		/// Iterates through the collection and extracts all items with the requested
		/// <see cref="DefinitionItemType" />.
		/// </summary>
		/// <param name="items"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public static IEnumerable<DefinitionItem> FindByType(this IEnumerable<DefinitionItem> items, DefinitionItemType type)
		{
			return items.Where(di => di.Type == type);
		}

		/// <summary>
		/// Iterates through the collection and extracts all items within the provided bounds.
		/// </summary>
		public static IEnumerable<DefinitionItem> FindByBounds(this IEnumerable<DefinitionItem> items, ItemBounds bounds)
		{
			return items.Where(di => bounds.Contains(di.Bounds, true));
		}

		public static DefinitionItem FindCell(this IEnumerable<DefinitionItem> items, int rowIndex, int columnIndex)
		{
			return items.FindByType(DefinitionItemType.Cell).FirstOrDefault(di => di.Row == rowIndex && di.Column == columnIndex);
		}

		public static IEnumerable<DefinitionItem> FindCells(this IEnumerable<DefinitionItem> items, Area area)
		{
			return items.FindByType(DefinitionItemType.Cell).Where(di => area.Contains(di.Column, di.Row));
		}

		/// <summary>
		/// Iterates through the collection and extracts all <see cref="DefinitionItemType.Cell" /> type items adjacent to the specified
		/// column and row index.
		/// </summary>
		/// <param name="items">IEnumerable DefinitionItem.</param>
		/// <param name="rowIndex">0-based row-item-index in excel sheet</param>
		/// <param name="columnIndex">0-based column-item-index in excel sheet</param>
		/// <returns></returns>
		public static IEnumerable<DefinitionItem> FindCells(this IEnumerable<DefinitionItem> items, int rowIndex, int columnIndex)
		{
			// A cell matches when it lies on either the row or the column, not only at the
			// crossing; cells with storage must also have selections.
			return items.FindByType(DefinitionItemType.Cell).Where(di => (di.Row == rowIndex || di.Column == columnIndex) && (!di.HasStorage || di.HasSelections));
		}

		/// <summary>
		/// Iterates through the collection and extracts all <see cref="DefinitionItemType.Cell" /> type items that are not contained in any of the
		/// existing row or column <see cref="DefinitionItem">DefinitionItems</see>.
		/// </summary>
		/// <param name="items"></param>
		/// <returns></returns>
		public static IEnumerable<DefinitionItem> FindCellsOutsideGroups(this ICollection<DefinitionItem> items)
		{
			DefinitionItem[] colGroups = items.FindByType(DefinitionItemType.Column).ToArray();
			DefinitionItem[] rowGroups = items.FindByType(DefinitionItemType.Row).ToArray();

			// A cell belongs here only if no column group covers its column and no row group
			// covers its row.
			return items.FindByType(DefinitionItemType.Cell).Where(cell => colGroups.All(c => !c.ContainsIndex(cell.Bounds.Column)) && rowGroups.All(r => !r.ContainsIndex(cell.Bounds.Row)));
		}

		/// <summary>
		/// Returns whether the specified type of <see cref="DefinitionItem" /> physically contains the
		/// <paramref name="index" />.
		/// </summary>
		/// <param name="rowOrColumn">A row or column based item.</param>
		/// <param name="index">0-based current column/row index which is used to check physical containment.</param>
		/// <returns></returns>
		/// <remarks>
		/// This method can only be applied to <see cref="DefinitionItemType.Column" /> and
		/// <see cref="DefinitionItemType.Row" /> objects.
		/// </remarks>
		public static bool ContainsIndex(this DefinitionItem rowOrColumn, int index)
		{
			// Both ends are inclusive, so From..To spans To-From+1 indexes.
			return rowOrColumn.Bounds.From <= index && rowOrColumn.Bounds.To >= index;
		}

		/// <summary>
		/// Gets a list of dimension names which are beeing used in the selections, attributes and filter attributes.
		/// </summary>
		/// <param name="item">The <see cref="DefinitionItem"/> currently beeing in use.</param>
		/// <returns>An <see cref="IEnumerable{String}"/>containing distinct dimension names.</returns>
		public static IEnumerable<string> GetUsedDimensionNames(this DefinitionItem item)
		{
			return item.Attributes.Where(a => !a.IsKPI).Select(a => a.DimensionName).Union(item.FilterAttributes.Where(a => !a.IsKPI).Select(a => a.DimensionName)).Distinct();
		}

		/// <summary>
		/// Gets a list of expression set names which are beeing used in the selections, attributes and filter attributes.
		/// </summary>
		/// <param name="item">The <see cref="DefinitionItem"/> currently beeing in use.</param>
		/// <returns>An <see cref="IEnumerable{String}"/>containing distinct ExpressionSet names.</returns>
		public static IEnumerable<string> GetUsedExpressionSets(this DefinitionItem item)
		{
			return item.SelectionElements.SelectMany(s => s.FilterGroups.NodeReferences.Select(n => n.Path)).Distinct();
		}

		/// <summary>
		/// Gets a list of attributes which are beeing used in the selections, attributes and filter attributes.
		/// </summary>
		/// <param name="item">The <see cref="DefinitionItem"/> currently beeing in use.</param>
		/// <returns>An <see cref="IEnumerable{AttributeInfo}"/>containing used AttributeInfos.</returns>
		public static IEnumerable<AttributeInfo> GetUsedAttributes(this DefinitionItem item)
		{
			return item.Attributes.Union(item.FilterAttributes).Distinct();
		}

		public static bool HasStorage(this IEnumerable<DefinitionItem> items)
		{
			return items.FindByType(DefinitionItemType.Cell).Any(di => di.HasStorage);
		}

		public static bool IsParentOf(this DefinitionItem source, DefinitionItem item)
		{
			// A non-strict contains means equal bounds count as a parent, unless it is the same
			// instance.
			return source != item && source.Bounds.Contains(item.Bounds, true);
		}

		public static DefinitionItem FindParentOf(this IEnumerable<DefinitionItem> items, DefinitionItem item)
		{
			// Only items of the same type are candidates, and the first match in sequence order is
			// returned.
			return items.FindByType(item.Type).FirstOrDefault(i => IsParentOf(i, item));
		}
	}
}
