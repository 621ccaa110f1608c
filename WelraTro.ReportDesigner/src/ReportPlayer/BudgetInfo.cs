/*
 * Prepares the sheets of a report for data entry and later works out which storage entries were
 * edited and must be saved. The constructor unprotects each instance sheet and, when input
 * protection is on, locks its used cells and unlocks each plain single-cell entry. Entries with a
 * count above one or with rows are marked with a dashed border and a comment and kept locked. Each
 * sheet is then protected again and its values saved by sheet name. GetStorageEntries later
 * compares the sheets' current values with those saved values through CellComparer and yields each
 * entry to store, with its strategy and values set.
 */
using Microsoft.Office.Interop.Excel;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Report.Instance;
using WelraTro.Toolkit;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.ReportPlayer
{
    class BudgetInfo
    {
        readonly StorageInfoCollection _storageInfos;
        readonly IBudgetContext _context;
        bool _isDirty;

        internal BudgetInfo(ExecuteResult result, IBudgetContext context, bool protectInput)
        {
            // With no storages the object stays empty: _storageInfos is null, so HasStorage and
            // HasChanges report false.
            if (result.Storages == null || result.Storages.Count == 0) return;

            _storageInfos = result.Storages;
            _context = context;
            foreach (_Worksheet sheet in context.InstanceSheets)
            {
                // The sheet must be unprotected before Locked, borders and comments can be
                // changed; Type.Missing passes no password.
                sheet.Unprotect(System.Type.Missing);
                var cells = sheet.UsedRange.Cells;
                if (protectInput)
                {
                    // Every used cell is locked first, so only the entry cells unlocked below stay
                    // editable once the sheet is protected.
                    cells.Locked = true;
                }

                var storageSheetInfo = _storageInfos.FirstOrDefault(s => s.Sheet == sheet.Name);
                if (storageSheetInfo != null)
                {
                    foreach (var storageInfo in storageSheetInfo.StorageEntries)    // Also do a plain budget, because we need to protect, independant of storages
                    {
                        HasStoreAlways |= storageInfo.StoreAlways;
                        var multiple = storageInfo.Count > 1;
                        // A budget entry covers several values (count above one, or rows), so its
                        // cell is locked and marked rather than left open for input; a single
                        // plain entry is unlocked only when protectInput is set.
                        var budget = multiple || storageInfo.Rows.Count > 0;
                        if (protectInput || budget)
                        {
                            var budgetCell = sheet.Cells[storageInfo.Row, storageInfo.Column];
                            if (protectInput && !budget)
                            {
                                budgetCell.Locked = false;
                            }
                            else
                            {
                                budgetCell.BorderAround(Microsoft.Office.Interop.Excel.XlLineStyle.xlDash, Microsoft.Office.Interop.Excel.XlBorderWeight.xlThick, Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic);
                                budgetCell.AddComment(multiple ? WelraTro.Framework.Resources.LockedCellCommentMultiple : WelraTro.Framework.Resources.LockedCellCommentLID);
                                budgetCell.Locked = true;
                            }
                        }
                    }
                }
                // Protection is restored before the snapshot is taken, so the saved values are the
                // ones the user first sees; two sheets with the same name would make Add throw.
                sheet.Protect();
                _initialValues.Add(sheet.Name, GetUsedRangeValues(sheet));
            }
        }

        /// <summary>
        /// Holds one value array per sheet name, captured in the constructor and used as the
        /// baseline for every later comparison.
        /// </summary>
        readonly Dictionary<string, object[,]> _initialValues = new Dictionary<string, object[,]>();

        static object[,] GetUsedRangeValues(_Worksheet sheet)
        {
            var used = sheet.UsedRange.Cells;
            // The range is stretched from A1 to the last used cell, so array indices equal sheet
            // row and column numbers; a used range B3:D5 gives A1:D5, and cell (4,3) is found at
            // [4,3].
            var usedRange = sheet.Range[sheet.Cells[1, 1], used[used.Count]];
            if (usedRange.Count > 1) return (object[,])usedRange.Value2;

            // Value2 of a single cell is a scalar, not an array, so it is wrapped in a one-based
            // array to keep the [1,1] indexing working.
            var single = (object[,])Array.CreateInstance(typeof(object), new[] { 1, 1 }, new[] { 1, 1 });
            single[1, 1] = usedRange.Value2; //This is needed when the sheet and cells are scalar
            return single;
        }

        _Worksheet GetSheet(string sheetName)
        {
            // First throws when no sheet has that name, so callers filter storages with HasSheet
            // beforehand.
            return _context.InstanceSheets.First(s => s.Name == sheetName);
        }

        bool HasSheet(string sheetName)
        {
            return _context.InstanceSheets.Any(s => s.Name == sheetName);
        }

        internal bool HasChanges
        {
            get
            {
                if (!HasStorage) return false;

                // Once a change is found the flag stays true, even if the value is later typed
                // back; Any stops the lazy enumeration at the first changed entry.
                return _isDirty = _isDirty || GetStorageEntries(true).Any();
            }
        }

        internal bool HasStorage { get { return _storageInfos != null; } }
        internal bool HasStoreAlways { get; }

        internal IEnumerable<StorageEntry> GetStorageEntries(bool ignoreStoreAlways = false)
        {
            // Storage definitions whose sheet is no longer among the instance sheets are dropped
            // before values are read.
            var storageInfos = _storageInfos.Where(i => HasSheet(i.Sheet)).ToArray();
            var currentValues = storageInfos
                .ToDictionary(si => si.Sheet
                            , si => GetUsedRangeValues(GetSheet(si.Sheet)));

            var comparer = new CellComparer(_initialValues, currentValues);
            foreach (var si in storageInfos)
            {
                foreach (var entry in si.StorageEntries)
                {
                    // The sheet name is copied onto the entry because CellComparer looks up its
                    // arrays by entry.Sheet.
                    entry.Sheet = si.Sheet;
                    object currentValue;
                    if (comparer.HasChanged(entry, out currentValue) || (entry.StoreAlways && !ignoreStoreAlways))
                    {
                        // With a row filter, a non-default value in column 1 of the entry's row
                        // excludes the entry; the column filter checks row 1 of its column the
                        // same way.
                        if (entry.Filter.HasFlag(StorageFilter.Row) && comparer.ShouldIgnore(si.Sheet, entry.Row, 1)) continue;
                        if (entry.Filter.HasFlag(StorageFilter.Column) && comparer.ShouldIgnore(si.Sheet, 1, entry.Column)) continue;
                        // The value goes to the first non-key property; First throws if every
                        // property is a key.
                        var valueProperty = entry.Properties.First(p => !p.IsKey);
                        if (currentValue == null)   // We are loading old data where there is no sheet. Just delete the entry.
                        {
                            if (entry.SuppressDelete) continue;
                            entry.Strategy = StorageStrategy.Delete;
                        }
                        else if (CellComparer.IsDefault(string.Empty + currentValue))
                        {
                            // IsDefault accepts text made only of zeros, dots and whitespace, such
                            // as "0.00", so a zero shown as formatted text is deleted rather than
                            // stored.
                            if (entry.IgnoreDefault && !entry.SuppressDelete)   // e.g. filled with "0.00" because formatted in color
                            {
                                entry.Strategy = StorageStrategy.Delete;
                            }
                            else
                            {
                                entry.Strategy = StorageStrategy.Insert;
                                valueProperty.Value = 0;    // Clear filler text (e.g. N/A) that would end up in the database otherwise
                            }
                        }
                        else
                        {
                            entry.Strategy = StorageStrategy.Insert;
                            valueProperty.Value = currentValue;
                        }
                        // Coordinate properties are replaced by the current value of the cell they
                        // point to; a Reference is scaled by this entry's value, e.g. 3 in the
                        // entry and 2.5 in the referenced cell give 7.5. A check for changes leaves
                        // them in place, so a later enumeration still follows the referenced cells.
                        foreach (var prop in entry.Properties.Where(p => p.Value is Coordinate && !ignoreStoreAlways))
                        {
                            var reference = prop.Value as Reference;
                            if (reference != null)
                            {
                                var factor = TypeUtils.GetDoubleSafe(currentValue);
                                var refValue = comparer.GetCellValue(entry.Sheet, reference.Row, reference.Column);
                                prop.Value = factor * TypeUtils.GetDoubleSafe(refValue);
                            }
                            else
                            {
                                var coord = (Coordinate)prop.Value;
                                prop.Value = comparer.GetCellValue(entry.Sheet, coord.Row, coord.Column);
                            }
                        }
                        // Entries are yielded lazily and are the same objects held in
                        // _storageInfos, so the Strategy and values set here are still in place on
                        // the next enumeration.
                        yield return entry;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Reads cells from two maps of sheet name to one-based value array, the saved snapshot and the
    /// current read; a coordinate outside an array throws IndexOutOfRangeException.
    /// </summary>
    class CellComparer
    {
        internal CellComparer(IDictionary<string, object[,]> initialValues, IDictionary<string, object[,]> currentValues)
        {
            _initialValues = initialValues;
            _currentValues = currentValues;
        }

        readonly IDictionary<string, object[,]> _initialValues; // key == sheet name
        readonly IDictionary<string, object[,]> _currentValues;

        internal bool HasChanged(StorageEntry entry, out object currentValue)
        {
            currentValue = GetCellValue(entry);

            // An entry also counts as changed when any cell named by one of its Coordinate
            // properties differs, even if its own cell does not.
            return !object.Equals(currentValue, GetInitialValue(entry)) ||
                   HasReferenceChanged(entry);
        }

        bool HasReferenceChanged(StorageEntry entry)
        {
            return entry.Properties.Select(p => p.Value).OfType<Coordinate>()
                .Any(c => !object.Equals(GetCellValue(entry.Sheet, c)
                                       , GetInitialValue(entry.Sheet, c)));
        }

        internal object GetCellValue(string sheetName, int row, int column)
        {
            return _currentValues[sheetName][row, column];
        }

        object GetCellValue(string sheetName, Coordinate coord)
        {
            return _currentValues[sheetName][coord.Row, coord.Column];
        }

        object GetCellValue(StorageEntry entry)
        {
            return _currentValues[entry.Sheet][entry.Row, entry.Column];
        }

        object GetInitialValue(string sheetName, Coordinate coord)
        {
            return _initialValues[sheetName][coord.Row, coord.Column];
        }

        object GetInitialValue(StorageEntry entry)
        {
            return _initialValues[entry.Sheet][entry.Row, entry.Column];
        }

        /// <summary>
        /// Returns true for a string that is not default, for true, or for any nonzero number; an
        /// empty string has no '0', so it is not default and gives true.
        /// </summary>
        internal bool ShouldIgnore(string sheetName, int row, int column)
        {
            var currentValue = GetCellValue(sheetName, row, column);
            var s = currentValue as string;
            if (s != null)
                return !IsDefault(s);

            if (currentValue is bool)
            {
                return (bool)currentValue;
            }
            return Math.Abs(TypeUtils.GetDoubleSafe(currentValue)) > Double.Epsilon;
        }

        /// <summary>
        /// These characters are stripped before the length check in IsDefault, leaving nothing for
        /// a zero-like string.
        /// </summary>
        static readonly char[] IgnoreChars = { ' ', '\t', '\r', '\n', '0', '.' };
        internal static bool IsDefault(string s)
        {
            // A '0' is required, so " . " is not default while "0.0" is; "0,00" is not default
            // because the comma is not stripped.
            return s.Contains('0') && s.Trim(IgnoreChars).Length == 0;
        }
    }
}
