/*
 * Helpers for Infragistics grids: a draw filter that hides the focus rectangle, value lists built
 * from enums or name-value items, column captions, auto-sizing, row filtering and loading
 * application styles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.AppStyling;
using Infragistics.Win.UltraWinGrid;
using WelraTro.Toolkit;
namespace WelraTro.Controls
{
	public static class UltraHelper
	{
		/// <summary>
		/// Filters only the before-draw-focus phase and reports it as handled, so the default focus
		/// rectangle is never painted.
		/// </summary>
		public class NoFocusRect : IUIElementDrawFilter
		{
			public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
			{
				return true;
			}

			public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
			{
				return DrawPhase.BeforeDrawFocus;
			}
		}

		public static NoFocusRect NoFocusRectDrawFilter = new NoFocusRect();

		public static ValueList AddEnumValueList(UltraGrid grid, Type enumType)
		{
			var valueLists = grid.DisplayLayout.ValueLists;
			// The list is keyed by the enum's full name and cleared before refilling, so calling
			// again for the same enum reuses it without duplicating items.
			var list = valueLists.Exists(enumType.FullName) ? valueLists[enumType.FullName] : valueLists.Add(enumType.FullName);
			list.ValueListItems.Clear();
			foreach (var item in Localizer.LocalizeEnum(enumType)) list.ValueListItems.Add(item.Value, item.Name);
			return list;
		}
		public static ValueList AddValueList<T>(UltraGrid grid, IEnumerable<INameValueItem<T>> items)
		{
			var list = grid.DisplayLayout.ValueLists.Add();
			foreach (var item in items) list.ValueListItems.Add(item.Value, item.Name);
			return list;
		}
		public static void SetTerms(ColumnsCollection columns, string resourceTerms)
		{
			// Captions go to visible columns in order. Hidden columns consume no term, spare terms
			// are ignored, and columns past the last term keep their captions. Example: columns A
			// (hidden), B and C with "x,y" give B "x" and C "y".
			var terms = resourceTerms.Split(',');
			for (int column = 0, termIndex = 0; column < columns.Count; column++)
			{
				var ultraColumn = columns[column];
				if (ultraColumn.Hidden) continue;
				if (terms.Length > termIndex)
				{
					ultraColumn.Header.Caption = terms[termIndex];
					termIndex++;
				}
			}
		}
		public static void LoadStyle(UltraStyle style)
		{
			StyleManager.Office2007ColorScheme = style;
		}
        public static void LoadStyle(UltraStyle style, bool load)
        {
            if (!load) { StyleManager.Office2007ColorScheme = style; return; }
            // Silver and Black each pick their own embedded style file; any other value falls back
            // to the Blue one.
            using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof (UltraHelper),
                "Styles.Office2007"+(style == UltraStyle.Silver?"Silver.isl": (style == UltraStyle.Black? "Black.isl" : "Blue.isl")));
            StyleManager.Load(stream);
        }
        public static void ResizeColumns(UltraGrid grid)
		{
			ResizeColumns(grid.DisplayLayout.Bands[0], false);
		}
		public static void ResizeColumns(UltraGrid grid, bool extendFirstColum)
		{
			ResizeColumns(grid.DisplayLayout.Bands[0], extendFirstColum);
		}
		public static void ResizeColumns(UltraGridBand band, bool extendFirstColumn)
		{
			bool first = false;
			for (int column = 0; column < band.Columns.Count; column++)
			{
				var ultraColumn = band.Columns[column];
				if (ultraColumn.Hidden) continue;
				ultraColumn.PerformAutoResize(PerformAutoSizeType.VisibleRows, true);
				// With extendFirstColumn, each visible column after the first is pinned to its
				// auto-sized width, leaving autofit to stretch only the first visible column.
				// MinWidth is cleared first so the new MaxWidth cannot clash with an older
				// minimum.
				if (extendFirstColumn & first)
				{
					ultraColumn.MinWidth = 0;
					ultraColumn.MaxWidth = Math.Max(ultraColumn.MinWidth, ultraColumn.Width);
					ultraColumn.MinWidth = ultraColumn.Width;
				}
				first = true;
			}
			band.Layout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
		}
		public static void Filter(UltraGrid grid, FilterComparisionOperator comparisonOperator, string value)
		{
			var band = grid.Rows.Band;
			foreach (ColumnFilter filter in band.ColumnFilters)
			{
				filter.FilterConditions.Clear();
			}
			if (string.IsNullOrEmpty(value)) return;
			grid.FilterRow += (s, e) =>
			{
				e.RowFilteredOut = !RowMeetsCriteria(e.Row);
			};
			var condition = new FilterCondition(comparisonOperator, value);
			foreach (ColumnFilter filter in band.ColumnFilters)
			{
				filter.FilterConditions.Add(condition);
			}
		}
		/// <summary>
		/// A row stays visible if any column's first condition matches it, so the same condition
		/// applied to all columns works as an OR; a row is also kept when no column has a
		/// condition.
		/// </summary>
		private static bool RowMeetsCriteria(UltraGridRow row)
		{
			bool hasFilters = false;
			foreach (UltraGridCell cell in row.Cells)
			{
				if (row.Band.ColumnFilters[cell.Column].FilterConditions.Count > 0)
				{
					hasFilters = true;
					// Normally you should only have one condition per column (unless you have a group of conditions)
					if (row.Band.ColumnFilters[cell.Column].FilterConditions[0].MeetsCriteria(row)) return true;
				}
			}
			return !hasFilters;
		}
	}
}
