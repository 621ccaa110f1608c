/*
 * Wraps one Excel interop Application with helpers to find workbooks and sheets, to read and write
 * custom properties on workbooks and sheets, to build and combine ranges, and to protect
 * workbooks. Most instance methods forward to a static overload, passing the active workbook or
 * sheet. The static Default instance, set by CreateDefaultInstance, backs the static GetActive*
 * and FindWorkbook helpers, so it must be created before they are called. Win32 calls find Excel's
 * main and desk windows so another window can be re-parented inside Excel, and read the screen DPI
 * once into a static cache. Workbook properties go through late-bound reflection on
 * CustomDocumentProperties, while sheet properties use the typed CustomProperties collection.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using WelraTro.Reporting.Report.Excel;
using WelraTro.Toolkit;
using MSExcel = Microsoft.Office.Interop.Excel;
using MSOffice = Microsoft.Office.Core;


namespace WelraTro.ReportPlayer {
    public class ExcelHelper : IDisposable {
        /// <summary>
        /// SetLastError is true so the window helpers can report the failure cause through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindow(string lpszClass, string lpszWindow);
        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter,
                string lpszClass, string lpszWindow);
        /// <summary>
        /// This overload takes the title as IntPtr so that IntPtr.Zero can be passed to match a
        /// window of any title.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr childAfter, string className, IntPtr windowTitle);
        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        // Device-Specific Information Indexes
        private const int LOGPIXELSX = 88;
        // Functions devoted to providing device-specific information
        [DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern IntPtr CreateDC(string lpszDriver, // driver name
           string lpszDeviceName,   // device name
           string lpszOutput,       // not used; should be NULL
           IntPtr devMode);			// optional printer data
        /// <summary>
        /// Releases device contexts made by CreateDC; DPI calls it once the screen has been
        /// queried.
        /// </summary>
        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        static extern bool DeleteDC(IntPtr hdc);
        [DllImport("gdi32.dll", SetLastError = true)]
        static extern int GetDeviceCaps(IntPtr hdc, int capindex);
        /// <summary>
        /// Stays null until DPI is first read, and is shared by every instance.
        /// </summary>
        private static int? s_screenDPI;

        /// <summary>
        /// Set to null by Dispose, after which any member that uses it throws
        /// NullReferenceException.
        /// </summary>
        private MSExcel.Application m_xlApp;
        /// <summary>
        /// Read once at construction from Excel's international settings; GetRange uses its first
        /// character to split long lists of areas.
        /// </summary>
        private readonly string m_listSeparator;
        /// <summary>
        /// Zero means not read yet; MaxColumns and MaxRows fill these on first use.
        /// </summary>
        private int m_maxCols;
        private int m_maxRows;

        /// <summary>
        /// Replaces any earlier Default; the static helpers that use Default throw
        /// NullReferenceException until this has run.
        /// </summary>
        public static void CreateDefaultInstance(MSExcel.Application xlApp) {
            Default = new ExcelHelper(xlApp);
        }

        public ExcelHelper(MSExcel.Application xlApp) {
            m_xlApp = xlApp;
            m_listSeparator = (string)xlApp.International[MSExcel.XlApplicationInternational.xlListSeparator];
        }

        public MSExcel.Application Application => m_xlApp;
        public static ExcelHelper Default { get; private set; }
        public string ListSeparator => m_listSeparator;
        public int MaxRows {
            get {
                if (m_maxRows == 0) {
                    // Reads the first sheet of the first open workbook, so a workbook must be open
                    // on the first read; the result is cached once it is non-zero.
                    m_maxRows = ((MSExcel.Worksheet)m_xlApp.Workbooks[1].Worksheets[1]).Rows.Count;
                }
                return m_maxRows;
            }
        }
        public int MaxColumns {
            get {
                if (m_maxCols == 0) {
                    m_maxCols = ((MSExcel.Worksheet)m_xlApp.Workbooks[1].Worksheets[1]).Columns.Count;
                }
                return m_maxCols;
            }
        }
        public static int DPI {
            get {
                // Set to 96 before querying, so a failed query leaves 96 cached and the query is
                // never retried.
                if (s_screenDPI == null) {
                    s_screenDPI = 96;
                    try {
                        // "DISPLAY" gives a device context for the screen; LOGPIXELSX is the
                        // horizontal pixels per logical inch, for example 144 at 150% scaling.
                        IntPtr hdc = CreateDC("DISPLAY", null, null, IntPtr.Zero);
                        if (hdc != IntPtr.Zero) {
                            int dpi = GetDeviceCaps(hdc, LOGPIXELSX);
                            if (dpi != 0) {
                                s_screenDPI = dpi;
                            }
                            else {
                                // A Win32Exception built with no arguments picks up the last Win32
                                // error code.
                                Logger.Global.LogWarning("Cannot get DPI of screen.", new Win32Exception());
                            }
                            DeleteDC(hdc);
                        }
                    }
                    catch (Exception ex) {
                        Logger.Global.LogWarning("Cannot get DPI of screen.", ex);
                    }
                }
                return s_screenDPI.Value;
            }
        }
        public MSExcel.Range ActiveCell => m_xlApp.ActiveCell;
        public MSExcel.Worksheet ActiveSheet => (MSExcel.Worksheet)m_xlApp.ActiveSheet;
        public MSExcel.Workbook ActiveWorkbook => m_xlApp.ActiveWorkbook;
        public bool IsReport() { return IsReport(ActiveWorkbook); }
        /// <summary>
        /// A workbook counts as a report when it has a custom document property named "ReportID"
        /// whose value is not null.
        /// </summary>
        public static bool IsReport(MSExcel.Workbook wb) { return HasProperty(wb, "ReportID"); }

        public static MSExcel.Range GetActiveCell() { return Default.ActiveCell; }
        public static MSExcel.Worksheet GetActiveSheet() { return Default.ActiveSheet; }
        public static MSExcel.Workbook GetActiveWorkbook() { return Default.ActiveWorkbook; }
        /// <summary>
        /// Scans the workbooks of Default with a case-sensitive ordinal name match, and returns
        /// null when none matches.
        /// </summary>
        public static MSExcel.Workbook FindWorkbook(string name) {
            foreach (MSExcel.Workbook wb in Default.Application.Workbooks) {
                if (wb.Name == name) {
                    return wb;
                }
            }
            return null;
        }
        public MSExcel.Worksheet FindWorksheet(string name) { return FindWorksheet(ActiveWorkbook, name); }
        /// <summary>
        /// Returns null for a null workbook or when no sheet name matches exactly; the comparison
        /// is case-sensitive.
        /// </summary>
        public static MSExcel.Worksheet FindWorksheet(MSExcel.Workbook wb, string name) {
            if (wb == null) {
                return null;
            }

            foreach (MSExcel.Worksheet ws in wb.Worksheets) {
                if (ws.Name == name) {
                    return ws;
                }
            }
            return null;
        }

        public string GetValidSheetName(string name) { return GetValidSheetName(ActiveWorkbook, name, true); }
        public string GetValidSheetName(string name, bool checkExisting) { return GetValidSheetName(ActiveWorkbook, name, checkExisting); }
        public static string GetValidSheetName(MSExcel.Workbook wb, string name) { return GetValidSheetName(wb, name, true); }
        /// <summary>
        /// With checkExisting, SheetHelper gets a predicate that reports a name as taken when wb
        /// already holds a sheet of that name; otherwise it gets null.
        /// </summary>
        public static string GetValidSheetName(MSExcel.Workbook wb, string name, bool checkExisting) {
            string validName;
            if (checkExisting) {
                validName = WelraTro.Reporting.Report.Render.SheetHelper.GetValidSheetName(name, newName => FindWorksheet(wb, newName) != null);
            }
            else {
                validName = WelraTro.Reporting.Report.Render.SheetHelper.GetValidSheetName(name, null);
            }
            return validName;
        }

        public static IntPtr GetExcelWindow(string title = null) {
            // XLMAIN is the class of Excel's main window; a null title matches any title.
            IntPtr xlMainHandle = FindWindow("XLMAIN", title);
            if (xlMainHandle == IntPtr.Zero) {
                throw new Win32Exception(Marshal.GetLastWin32Error(), "Excel main window not found.");
            }
            return xlMainHandle;
        }
        public static void AttachWindowToExcel(IntPtr hWnd) {
            // XLDESK is the child of the main window that holds the workbook windows, so
            // re-parenting into it places hWnd inside Excel's workspace.
            IntPtr xlDeskHandle = FindWindowEx(GetExcelWindow(), IntPtr.Zero, "XLDESK", IntPtr.Zero);
            if (xlDeskHandle == IntPtr.Zero) {
                throw new Win32Exception(Marshal.GetLastWin32Error(), "Excel desktop window not found.");
            }
            // SetParent returns the previous parent, and a zero result is treated as failure.
            if (SetParent(hWnd, xlDeskHandle) == IntPtr.Zero) {
                throw new Win32Exception(Marshal.GetLastWin32Error(), "Could not attach to Excel window.");
            }
        }
        public static void DetachWindowFromExcel(IntPtr hWnd) {
            // A zero parent makes the desktop the parent again; the result is not checked.
            SetParent(hWnd, IntPtr.Zero);
        }

        public static bool HasProperty(MSExcel.Workbook wb, string name) { return GetProperty(wb, name) != null; }
        /// <summary>
        /// Yields an empty string both when the property is missing and when its value is not a
        /// string.
        /// </summary>
        public static string GetPropertyString(MSExcel.Workbook wb, string name) { return GetProperty(wb, name) as string ?? string.Empty; }
        public void SetProperty(string name, MSOffice.MsoDocProperties type, object value) { SetProperty(ActiveWorkbook, name, type, value); }
        public object GetProperty(string name) { return GetProperty(ActiveWorkbook, name); }

        public static void SetProperty(MSExcel.Workbook wb, string name, MSOffice.MsoDocProperties type, object value) {
            // CustomDocumentProperties comes back as a late-bound object, so Item, Value, Add and
            // Delete are invoked through reflection.
            object props = wb.CustomDocumentProperties;
            Type propsType = props.GetType();

            object prop = GetProperty(propsType, props, name);
            // An existing property only gets a new Value; its original type is kept and the type
            // argument is ignored.
            if (prop != null) {
                object[] valueParams = { value };
                prop.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, prop, valueParams);
            }
            else {
                // Arguments to Add are the name, LinkToContent false, the type and the value.
                object[] addParams = { name, false, type, value };
                propsType.InvokeMember("Add", BindingFlags.InvokeMethod, null, props, addParams);
            }
        }

        public static void DeleteProperty(MSExcel.Workbook wb, string name) {
            object props = wb.CustomDocumentProperties;
            object prop = GetProperty(props.GetType(), props, name);
            if (prop != null) {
                prop.GetType().InvokeMember("Delete", BindingFlags.InvokeMethod, null, prop, null);
            }
        }

        private static object GetProperty(Type propsType, object props, string name) {
            object[] nameParams = { name };
            object prop = null;
            try {
                // Item throws when the name is absent; the TargetInvocationException is logged as
                // verbose and null is returned. Any other exception type propagates to the caller.
                prop = propsType.InvokeMember("Item", BindingFlags.GetProperty, null, props, nameParams);
            }
            catch (TargetInvocationException ex) {
                Logger.Global.LogVerbose("Suppressed exception: {0}", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            }
            return prop;
        }

        public static Object GetProperty(MSExcel.Workbook wb, string name) {
            object props = wb.CustomDocumentProperties;
            Type propsType = props.GetType();

            object prop = GetProperty(propsType, props, name);
            if (prop != null) {
                // The returned value may itself be null, which HasProperty treats as missing.
                return prop.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, prop, null);
            }
            return null;
        }

        public static bool HasProperty(MSExcel.Worksheet ws, string name) { return GetProperty(ws, name) != null; }
        public static object GetProperty(MSExcel.Worksheet ws, string name) {
            // Sheet properties are looked up by a linear scan, taking the first exact,
            // case-sensitive name match.
            var prop = PropertyExists(ws.CustomProperties, name);
            if (prop == null) return null;
            return prop.Value;
        }

        public static void SetProperty(MSExcel.Worksheet ws, string name, object value) {
            var props = ws.CustomProperties;
            var prop = PropertyExists(props, name);
            // Adds the property when it is absent, otherwise overwrites the value of the first
            // match.
            if (prop == null) props.Add(name, value);
            else prop.Value = value;
        }

        public static void DeleteProperty(MSExcel.Worksheet ws, string name) {
            var prop = PropertyExists(ws.CustomProperties, name);
            if (prop != null) prop.Delete();
        }

        /// <summary>
        /// Same first-match scan as the sheet overload, but over an Office DocumentProperties
        /// collection.
        /// </summary>
        private static MSOffice.DocumentProperty PropertyExists(MSOffice.DocumentProperties props, string name) {
            foreach (MSOffice.DocumentProperty prop in props) {
                if (prop.Name == name) return prop;
            }
            return null;
        }

        private static MSExcel.CustomProperty PropertyExists(MSExcel.CustomProperties props, string name) {
            foreach (MSExcel.CustomProperty prop in props) {
                if (prop.Name == name) return prop;
            }
            return null;
        }

        public void Protect(string password) { Protect(ActiveWorkbook, password); }

        /// <summary>
        /// Keeps the workbook's current window-protection setting and protects only with the new
        /// password.
        /// </summary>
        public static void Protect(MSExcel.Workbook wb, string password) { Protect(wb, password, wb.ProtectWindows); }

        /// <summary>
        /// Structure protection is always switched on; protectWindows controls only window
        /// protection.
        /// </summary>
        public static void Protect(MSExcel.Workbook wb, string password, bool protectWindows) { wb.Protect(password, true, protectWindows); }

        public bool Unprotect(string password) { return Unprotect(ActiveWorkbook, password); }

        /// <summary>
        /// Returns false and changes nothing when the structure is not protected, and true when
        /// Unprotect clears it. A wrong password, or structure that stays protected, surfaces as
        /// ReportProtectedException. The exception thrown inside the try is caught by the catch
        /// below and wrapped in a second ReportProtectedException.
        /// </summary>
        public static bool Unprotect(MSExcel.Workbook wb, string password) {
            if (wb.ProtectStructure) {
                try {
                    wb.Unprotect(password);
                    if (wb.ProtectStructure) {
                        throw new ReportProtectedException();
                    }
                    return true;
                }
                catch (Exception ex) {
                    throw new ReportProtectedException(ex);
                }
            }
            return false;
        }

        public void CopyPicture() {
            CopyPicture(UsedRange);
        }

        public void CopyPicture(MSExcel.Range range) {
            // Copy the range to maximum of A1:T50
            var usedRange = range.SpecialCells(MSExcel.XlCellType.xlCellTypeLastCell);
            // Extends the last used cell by one row and one column, capped at row 50 and column
            // 20. For example, last cell D10 gives E11, so A1:E11 is copied; last cell Z100 gives
            // min(50,101)=50 and min(20,27)=20, so A1:T50.
            usedRange = GetCell(range.Worksheet, System.Math.Min(50, usedRange.Row + 1), System.Math.Min(20, usedRange.Column + 1));
            range = GetRange(range.Worksheet, "A1", usedRange.Address[Type.Missing, Type.Missing, MSExcel.XlReferenceStyle.xlA1]);

            var xlApp = range.Application;
            bool wasVisible = xlApp.Visible;
            // Excel is made visible for the copy and then set back to its earlier state.
            xlApp.Visible = true;
            try {
                // Tries bitmap format first; on any exception it copies in picture format instead.
                range.CopyPicture(MSExcel.XlPictureAppearance.xlScreen, MSExcel.XlCopyPictureFormat.xlBitmap);
            }
            catch {
                range.CopyPicture(MSExcel.XlPictureAppearance.xlScreen, MSExcel.XlCopyPictureFormat.xlPicture);
            }
            xlApp.Visible = wasVisible;
        }

        public static bool IsValid(MSExcel.Range range) {
            // A null range or a deleted range both give null here, so either one counts as
            // invalid.
            return !string.IsNullOrEmpty(SafeAddress(range));
        }

        public static string SafeAddress(MSExcel.Range range) {
            try {
                return Address(range);
            }
            catch (COMException) {
                return null; // Throws if after deletion
            }
        }

        public static string Address(MSExcel.Range range) {
            string result = null;
            if (range != null) {
                // Passing Type.Missing keeps the default absolute references, for example
                // "$A$1:$C$4".
                result = range.Address[Type.Missing, Type.Missing, MSExcel.XlReferenceStyle.xlA1];
            }
            return result;
        }

        public string Address(int row, int column) {
            return Address(GetCell(row, column));
        }

        public MSExcel.Range GetRows(int row, int size) {
            return GetRows(ActiveSheet, row, size);
        }

        public MSExcel.Range GetRows(MSExcel.Worksheet ws, int row, int size) {
            // Covers rows row to row+size-1 inclusive; for example, row 5 with size 3 covers rows
            // 5 to 7.
            return GetRange(ws, ExcelAddress.ToRangeString(row, row + size - 1, 0, 0));
        }

        public MSExcel.Range GetColumns(int column, int size) {
            return GetColumns(ActiveSheet, column, size);
        }

        public MSExcel.Range GetColumns(MSExcel.Worksheet ws, int column, int size) {
            // Covers columns column to column+size-1 inclusive, with both row arguments set to
            // zero.
            return GetRange(ws, ExcelAddress.ToRangeString(0, 0, column, column + size - 1));
        }

        public MSExcel.Range GetCell(int row, int column) {
            return GetCell(ActiveSheet, row, column);
        }

        public static MSExcel.Range GetCell(MSExcel.Worksheet ws, int row, int column) {
            // Row and column are 1-based, as in Excel's Cells.
            return ws.Cells[row, column] as MSExcel.Range;
        }

        public MSExcel.Range GetRange(string range) {
            return GetRange(ActiveSheet, range);
        }

        public MSExcel.Range GetRange(string startCell, string endCell) {
            return GetRange(ActiveSheet, startCell, endCell);
        }

        public static MSExcel.Range GetRange(MSExcel.Worksheet ws, string startCell, string endCell) {
            return ws.Range[startCell, endCell];
        }

        public static MSExcel.Range GetRange(MSExcel.Worksheet ws, MSExcel.Range range) {
            // Rebuilds the range from its address on ws, so the result lies on ws even when range
            // belongs to another sheet.
            return ws.Range[Address(range)];
        }

        public MSExcel.Range GetRange(ExcelRange range) {
            return GetRange(range.ToString());
        }

        /// <summary>
        /// This overload is an instance method because the long-string path needs ListSeparator and
        /// Union.
        /// </summary>
        public MSExcel.Range GetRange(MSExcel.Worksheet ws, string range) {
            if (range.Length <= ExcelConstants.MAX_RANGE_STRING) {
                return ws.Range[range];
            }
            else {
                // Max size of string is 255.
                MSExcel.Range result = null;
                // Splits at separators so that each piece stays under the limit. With a limit of
                // 255 and a 600-character list, the walk back from 255 might find a separator at
                // 250; the next walk from 505 might find one at 500, and the next step to 755 ends
                // the loop. That gives pieces 0–249, 251–499 and 501–599.
                var builder = new StringBuilder(range);
                int i = ExcelConstants.MAX_RANGE_STRING;
                while (true) {
                    // Back track to the next list separator
                    while (builder[i] != ListSeparator[0]) {
                        i--;
                    }
                    // '|' marks a split point because it is not expected inside an address list.
                    builder[i] = '|';

                    i = i + ExcelConstants.MAX_RANGE_STRING;
                    if (i >= range.Length) {
                        break;
                    }
                }

                foreach (var subrange in builder.ToString().Split(new[] { '|' })) {
                    // Union starts from a null accumulator and returns the first piece unchanged.
                    result = Union(result, ws.Range[subrange]);
                }
                return result;
            }
        }

        public MSExcel.Range UsedRange => ActiveSheet.UsedRange;
        public MSExcel.Range Selection => (MSExcel.Range)m_xlApp.Selection;

        public MSExcel.Range GetMaxRange() {
            return GetMaxRange(ActiveSheet);
        }

        public static MSExcel.Range GetMaxRange(MSExcel.Worksheet ws) {
            // Goes from A1 to the last used cell; for example, last cell F20 gives A1:$F$20.
            var usedRange = ws.UsedRange.SpecialCells(MSExcel.XlCellType.xlCellTypeLastCell);
            return ws.Range["A1", Address(usedRange)];
        }

        public MSExcel.Range Intersect(MSExcel.Range range1, string range2) {
            // The string is resolved on the active sheet.
            return Intersect(range1, GetRange(range2));
        }

        public MSExcel.Range RemoveRows(MSExcel.Range sourceRange, MSExcel.Range ignoreRange) {
            if (sourceRange == null) {
                return null;
            }
            if (ignoreRange == null) {
                return sourceRange;
            }

            // Rows are compared only by row number, not by sheet. The result is null when every
            // row of sourceRange is ignored.
            var rows = ignoreRange.Rows.Cast<MSExcel.Range>().Select(row => row.Row).ToList();
            MSExcel.Range result = null;
            foreach (MSExcel.Range row in sourceRange.Rows) {
                if (!rows.Contains(row.Row)) {
                    result = Union(result, row);
                }
            }
            return result;
        }

        public MSExcel.Range CombineRows(MSExcel.Range range1, MSExcel.Range range2) {
            if (range1 == null) {
                return range2;
            }
            if (range2 == null) {
                return range1;
            }

            // Takes whole rows on the active sheet from the smallest first row to the largest last
            // row, including any gap. For example, rows 3–5 and 10–12 give "3:12".
            int row1 = System.Math.Min(range1.Row, range2.Row);
            int row2 = System.Math.Max(((MSExcel.Range)range1.Rows[range1.Rows.Count]).Row,
                                          ((MSExcel.Range)range2.Rows[range2.Rows.Count]).Row);
            return GetRange(row1 + ":" + row2);
        }

        public MSExcel.Range CombineColumns(MSExcel.Range range1, MSExcel.Range range2) {
            if (range1 == null) {
                return range2;
            }
            if (range2 == null) {
                return range1;
            }

            // Same as CombineRows but for columns; for example, columns 2–4 and column 7 give
            // columns 2 to 7.
            int col1 = System.Math.Min(range1.Column, range2.Column);
            int col2 = System.Math.Max(((MSExcel.Range)range1.Columns[range1.Columns.Count]).Column,
                                          ((MSExcel.Range)range2.Columns[range2.Columns.Count]).Column);
            return GetRange(ExcelRange.FromColumns(col1, col2));
        }

        /// <summary>
        /// A null argument acts as an empty range, so callers can build a union from a null
        /// starting value.
        /// </summary>
        public MSExcel.Range Union(MSExcel.Range range1, MSExcel.Range range2) {
            if (range1 == null) {
                return range2;
            }
            if (range2 == null) {
                return range1;
            }
            return m_xlApp.Union(range1, range2);
        }

        /// <summary>
        /// A null argument places no restriction and the other range is returned; when both ranges
        /// are set but disjoint, Excel returns null.
        /// </summary>
        public MSExcel.Range Intersect(MSExcel.Range range1, MSExcel.Range range2) {
            if (range1 == null) {
                return range2;
            }
            if (range2 == null) {
                return range1;
            }
            return m_xlApp.Intersect(range1, range2);
        }

        public static bool IsEmpty(MSExcel.Range range) {
            // A range is empty when it is null, or when Value2 is null and HasFormula is false.
            return range == null || range.Value2 == null && !HasFormula(range);
        }

        public static bool HasFormula(MSExcel.Range range) {
            bool? result = null;
            try {
                // A result that is not a bool, such as a mix of formula and plain cells, or an
                // exception, leaves null, and that counts as having a formula.
                result = range.HasFormula as bool?;
            }
            catch {
            }
            return result == null || result.Value;
        }

        public static string[,] Formulas(MSExcel.Range range) {
            // Turns the Formula result into a string array; a single cell's scalar becomes a 1×1
            // array.
            return AsArray<string>(range.Formula);
        }

        public static object[,] Values(MSExcel.Range range) {
            return AsArray(range.Value2);
        }

        /// <summary>
        /// Excel returns a 1-based 2D array for several cells and a scalar for one cell. The scalar
        /// is wrapped in a [1..1,1..1] array so callers can index both cases the same way.
        /// </summary>
        private static object[,] AsArray(object arr) {
            if (arr is System.Array) {
                return (object[,])arr;
            }
            else {
                var result = (object[,])Array.CreateInstance(typeof(object), new int[] { 1, 1 }, new int[] { 1, 1 });
                result[1, 1] = arr;
                return result;
            }
        }

        private static T[,] AsArray<T>(object arr) {
            if (arr is System.Array) {
                object[,] source = (object[,])arr;
                int row = source.GetLowerBound(0), maxRow = source.GetUpperBound(0);
                int col = source.GetLowerBound(1), maxCol = source.GetUpperBound(1);
                // Keeps the source lower bounds and casts each element to T; a value that is not a
                // T throws InvalidCastException.
                var result = (T[,])Array.CreateInstance(typeof(T), new int[] { source.GetLength(0), source.GetLength(1) }, new int[] { row, col });
                for (; row <= maxRow; row++) {
                    for (int column = col; column <= maxCol; column++) {
                        result[row, column] = (T)source[row, column];
                    }
                }
                return result;
            }
            else {
                var result = (T[,])Array.CreateInstance(typeof(T), new int[] { 1, 1 }, new int[] { 1, 1 });
                result[1, 1] = (T)arr;
                return result;
            }
        }

        public static MSExcel.Name AddNamedRange(MSExcel.Worksheet ws, string name, object range) {
            return AddNamedRange(ws.Names, name, range);
        }

        public static MSExcel.Name AddNamedRange(MSExcel.Names names, string name, object range) {
            // Arguments to Add are the name, what it refers to, and Visible true.
            return names.Add(name, range, true);
        }

        public MSExcel.Name MergeNamedRange(MSExcel.Worksheet ws, string name, MSExcel.Range range) {
            MSExcel.Name namedRange = null;
            try {
                // Item throws when the name does not exist; that is swallowed and the name is
                // created below.
                namedRange = ws.Names.Item(name);
            }
            catch {
            }
            if (namedRange != null) {
                MSExcel.Range oldRng = namedRange.RefersToRange;
                // An existing name grows to the union of its old range and the new one.
                namedRange.RefersTo = Union(oldRng, range);
            }
            else {
                namedRange = AddNamedRange(ws, name, range);
            }
            return namedRange;
        }

        /// <summary>
        /// Only drops the Application reference; Excel keeps running and Default is left as it is.
        /// </summary>
        public void Dispose() {
            m_xlApp = null;
        }
    }
}
