/*
 * Wraps Excel interop worksheets and chart sheets behind one sheet-wrapper interface for the
 * report player. Create picks a WorksheetWrapper or a ChartSheetWrapper by the runtime type of the
 * COM object. The base class holds the shared clone and copy logic and defers the Excel-specific
 * members to the subclasses. A copy briefly makes the source visible and unprotected, runs the
 * subclass Copy, wraps the workbook's active sheet as the result, then restores visibility and
 * protection on both sheets. Each wrapper holds its COM object until Dispose clears it; after that
 * its accessors throw ObjectDisposedException.
 */
namespace WelraTro.ReportPlayer
{
    using System;
    using System.Collections.Generic;
    using Excel = Microsoft.Office.Interop.Excel;
    using System.Threading.Tasks;
    using WelraTro.Toolkit;
    using Reporting.Report.Render;

    /// <summary>
    /// Base for both sheet kinds; every member that throws NotSupportedException here must be
    /// overridden by a subclass before it can be called.
    /// </summary>
    internal class ExcelSheetWrapper : SheetWrapper<Excel.Workbook>
    {

        public override object SheetObject => throw new NotSupportedException("Must be implemented in derived class.");

        public override WrapperType Type => WrapperType.Sheet;

        public override bool IsProtected => throw new NotSupportedException("Must be implemented in derived class.");

        public override Excel.Workbook Workbook => throw new NotSupportedException("Must be implemented in derived class.");

        public override System.Collections.Generic.IEnumerable<string> Formulas => throw new NotSupportedException("Must be implemented in derived class.");

        public override void Activate() => throw new NotSupportedException("Must be implemented in derived class.");

        public override void Clear() => throw new NotSupportedException("Must be implemented in derived class.");

        public override void Delete() => throw new NotSupportedException("Must be implemented in derived class.");

        public override void Protect(string password) => throw new NotSupportedException("Must be implemented in derived class.");

        public override bool Unprotect(string password) => throw new NotSupportedException("Must be implemented in derived class.");

        public override object GetProperty(string name) => throw new NotSupportedException("Must be implemented in derived class.");

        public override void SetProperty(string name, object value) => throw new NotSupportedException("Must be implemented in derived class.");

        /// <summary>
        /// Reads through Workbook, which throws on this base class, so this only works on a
        /// subclass instance.
        /// </summary>
        public override object ActiveSheet => Workbook.ActiveSheet;

        /// <summary>
        /// Anything that is not a Worksheet goes to ChartSheetWrapper, whose constructor throws
        /// ArgumentException if the object is not a Chart either.
        /// </summary>
        public static ISheetWrapper Create(object chartOrWorksheet)
        {
            if (chartOrWorksheet == null)
                throw new ArgumentNullException();
            if (chartOrWorksheet is Excel.Worksheet)
                return new WorksheetWrapper(chartOrWorksheet);
            else
                return new ChartSheetWrapper(chartOrWorksheet);
        }

        /// <summary>
        /// With no position given, the copy is placed right after this sheet, so Copy always
        /// receives exactly one anchor.
        /// </summary>
        public override ISheetWrapper Clone(string name, string password, bool visible, ISheetWrapper insertBefore = null, ISheetWrapper insertAfter = null)
        {
            if (insertAfter == null && insertBefore == null)
                insertAfter = this;

            // The name is made valid against this workbook before the copy is added.
            var sheetName = ExcelHelper.GetValidSheetName(this.Workbook, name);

            var ws = this.Copy(insertBefore, insertAfter, password);
            ws.Name = sheetName;

            if (visible)
                ws.Visible = SheetVisibility.Visible;
            else
                ws.Hide();

            return ws;
        }

        protected override void Copy(object insertBefore, object insertAfter) => throw new NotSupportedException("Must be implemented in derived class.");

        /// <summary>
        /// Before and After are mutually exclusive, matching the Excel Copy call; the new sheet is
        /// returned as a fresh wrapper.
        /// </summary>
        public override ISheetWrapper Copy(ISheetWrapper insertBefore, ISheetWrapper insertAfter, string password)
        {
            if (insertBefore != null && insertAfter != null)
                throw new ArgumentException("Cannot specify After if you specify Before.");

            var visibility = this.Visible;
            // The original visibility is saved so it can be applied to both the source and the
            // copy once the copy exists.
            this.Visible = SheetVisibility.Visible;

            // Unprotect returns true only if the sheet was protected and is now unlocked; a wrong
            // password surfaces as ReportProtectedException before anything is copied.
            var wasprotected = this.Unprotect(password);

            // System.Type.Missing fills the unused position argument of the COM call.
            Copy(insertBefore == null ? System.Type.Missing : insertBefore.SheetObject, insertAfter == null ? System.Type.Missing : insertAfter.SheetObject);
            // The copy is taken to be the active sheet of the anchor's workbook after the Excel
            // copy.
            var worksheet = ExcelSheetWrapper.Create(insertBefore == null ? insertAfter.ActiveSheet : insertBefore.ActiveSheet);
            // Chart sheets throw on a Key assignment, so only worksheet copies inherit the
            // source's key.
            if (!(worksheet is ChartSheetWrapper))
                worksheet.Key = this.Key;
            Logger.Global.LogVerbose($"Trying to set sheet visibility to {visibility} on sheet {this.Name}");
            // Chained assignment: the copy receives the saved visibility first, then the source is
            // restored to the same value.
            this.Visible = worksheet.Visible = visibility;
            // Protection is reapplied with the same password to both sheets, and only when the
            // source was protected at the start.
            if (wasprotected)
            {
                this.Protect(password);
                worksheet.Protect(password);
            }
            return worksheet;
        }

        /// <summary>
        /// Holds no reference of its own; the subclasses drop their COM object in their own
        /// Dispose.
        /// </summary>
        public override void Dispose()
        {
        }
    }

    internal class WorksheetWrapper : ExcelSheetWrapper
    {
        #region Private Fields
        
        private Excel.Worksheet _ws;

        #endregion

        #region Constructor

        internal WorksheetWrapper(object worksheet)
        {
            // Accepts any object so Create can pass it through; a non-worksheet is rejected here.
            _ws = worksheet as Excel.Worksheet ?? throw new System.ArgumentException("Argument is not a Worksheet.");
        }

        #endregion

        public override object SheetObject => Worksheet;

        public override bool IsProtected => Worksheet.ProtectContents;

        public override Excel.Workbook Workbook => (Excel.Workbook)Worksheet.Parent;

        public override string Name
        {
            get => Worksheet.Name;
            set => Worksheet.Name = value;
        }

        /// <summary>
        /// The key is stored as a custom sheet property; when that property is missing or empty,
        /// the sheet name serves as the key.
        /// </summary>
        public override string Key
        {
            get
            {
                string key = this.GetProperty(KeyPropertyName) as string;
                if (string.IsNullOrEmpty(key))
                    key = this.Worksheet.Name;
                return key;
            }
            // Assigning null deletes the property through SetProperty, so the key falls back to
            // the sheet name.
            set => this.SetProperty(KeyPropertyName, value);
        }

        public override SheetVisibility Visible
        {
            get => (SheetVisibility)Worksheet.Visible;
            // Any value other than Visible is written as xlSheetHidden.
            set => SetVisibilityFailSafe(value);
        }

        /// <summary>
        /// A COMException triggers up to five attempts in all, each retry after a 300 ms wait; the
        /// exception is rethrown when the fifth attempt fails.
        /// </summary>
        private void SetVisibilityFailSafe(SheetVisibility value)
        {
            for (var i = 0; i < 5; ++i)
            {
                try
                {
                    Worksheet.Visible = value == SheetVisibility.Visible ? Excel.XlSheetVisibility.xlSheetVisible : Excel.XlSheetVisibility.xlSheetHidden;
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    if (i == 4)
                        throw;
                    Logger.Global.LogVerbose($"Exception when trying to set Worksheet.Visible to {value}...retrying...");
                    // Blocks the calling thread for about 300 ms before the next attempt.
                    Task.Run(() => Task.Delay(300)).Wait();
                }
            }
        }

        /// <summary>
        /// Any failure while reading the used range is swallowed and yields an empty sequence.
        /// </summary>
        public override IEnumerable<string> Formulas
        {
            get
            {
                object[,] formulas = null;
                try
                {
                    Excel.Range usedRange = Worksheet.UsedRange;
                    formulas = usedRange.Formula as object[,];
                }
                catch
                {

                }

                // When Formula is not a two-dimensional array, nothing is yielded.
                if (formulas == null)
                {
                    yield break;
                }
                // Interop arrays are 1-based and the cells are walked column by column: a 2x2
                // range yields A1, A2, B1, B2. A cell whose formula is not a string yields null.
                for (int c = 1; c <= formulas.GetLength(1); ++c)
                for (int r = 1; r <= formulas.GetLength(0); ++r)
                    yield return formulas[r, c] as string;
            }
        }

        /// <summary>
        /// All members go through this accessor, so any call after Dispose throws
        /// ObjectDisposedException.
        /// </summary>
        public Excel.Worksheet Worksheet
        {
            get
            {
                if (_ws == null)
                    throw new ObjectDisposedException("m_ws");
                return _ws;
            }
        }

        /// <summary>
        /// Deletes every cell on the sheet rather than only clearing their contents.
        /// </summary>
        public override void Clear() => Worksheet.Cells.Delete();

        public override void Activate() => Worksheet.Activate();

        public override void Delete() => Worksheet.Delete();

        /// <summary>
        /// Keeps the current drawing, scenario and Allow* settings. It forces Contents and
        /// UserInterfaceOnly to true, so code can still edit the sheet while the user cannot, and
        /// it enables outlining so groups stay expandable under protection.
        /// </summary>
        public override void Protect(string password)
        {
            Excel.Protection protection = Worksheet.Protection;
            Worksheet.Protect(DrawingObjects: Worksheet.ProtectDrawingObjects, Contents: true, Scenarios: Worksheet.ProtectScenarios, UserInterfaceOnly: true, AllowFormattingCells: protection.AllowFormattingCells, AllowFormattingColumns: protection.AllowFormattingColumns, AllowFormattingRows: protection.AllowFormattingRows, AllowInsertingColumns: protection.AllowInsertingColumns, AllowInsertingRows: protection.AllowInsertingRows, AllowInsertingHyperlinks: protection.AllowInsertingHyperlinks, AllowDeletingColumns: protection.AllowDeletingColumns, AllowDeletingRows: protection.AllowDeletingRows, AllowSorting: protection.AllowSorting, AllowFiltering: protection.AllowFiltering, AllowUsingPivotTables: protection.AllowUsingPivotTables, Password:password);
            Worksheet.EnableOutlining = true;
        }

        /// <summary>
        /// Returns false when the sheet was not protected. Any Excel error is wrapped in
        /// ReportProtectedException, and so is a sheet that stays protected after the call. True
        /// tells the caller it must protect the sheet again.
        /// </summary>
        public override bool Unprotect(string password)
        {
            if (this.IsProtected)
            {
                try
                {
                    Worksheet.Unprotect(password);
                }
                catch (System.Exception x)
                {
                    throw new ReportProtectedException(x);
                }

                if (this.IsProtected)
                    throw new ReportProtectedException();
                return true;
            }
            return false;
        }

        public override object GetProperty(string name) => ExcelHelper.GetProperty(this.Worksheet, name);

        /// <summary>
        /// A null value removes the property instead of storing null.
        /// </summary>
        public override void SetProperty(string name, object value)
        {
            if (value == null)
                ExcelHelper.DeleteProperty(this.Worksheet, name);
            else
                ExcelHelper.SetProperty(this.Worksheet, name, value);
        }

        /// <summary>
        /// Drops the reference only; later calls throw ObjectDisposedException.
        /// </summary>
        public override void Dispose() => _ws = null;

        protected override void Copy(object insertBefore, object insertAfter)
        {
            Worksheet.Copy(insertBefore, insertAfter);
        }
    }

    internal class ChartSheetWrapper : ExcelSheetWrapper
    {
        #region Private Fields

        private Excel.Chart _chart;

        #endregion

        #region Constructor

        internal ChartSheetWrapper(object chartSheet)
        {
            // Like the worksheet constructor, a non-Chart object is rejected at construction.
            _chart = chartSheet as Excel.Chart ?? throw new ArgumentException("Argument is not a Chart.");
        }

        #endregion

        public override object SheetObject => this.Chart;

        public override WrapperType Type => WrapperType.Chart;

        public override bool IsProtected => this.Chart.ProtectContents;

        public override Excel.Workbook Workbook => (Excel.Workbook)Chart.Parent;

        public override string Name
        {
            get => Chart.Name;
            set => Chart.Name = value;
        }

        /// <summary>
        /// Charts have no stored key; the name serves as the key, and assigning one throws.
        /// </summary>
        public override string Key
        {
            get => Chart.Name;
            set => throw new NotSupportedException("Not supported for Chart.");
        }

        public override SheetVisibility Visible
        {
            get => (SheetVisibility)Chart.Visible;
            // Any value other than Visible hides the chart; unlike the worksheet setter, there is
            // no retry.
            set => Chart.Visible = value == SheetVisibility.Visible? Excel.XlSheetVisibility.xlSheetVisible : Excel.XlSheetVisibility.xlSheetHidden;
        }

        public override IEnumerable<string> Formulas => throw new NotSupportedException("Not supported for Chart.");

        public Excel.Chart Chart
        {
            get
            {
                if (_chart == null)
                    throw new ObjectDisposedException("m_chart");
                return _chart;
            }
        }

        public override void Clear() => Chart.ChartArea.Clear();

        /// <summary>
        /// Forces content protection, keeps the current drawing-object flag and carries over the
        /// current ProtectionMode as UserInterfaceOnly.
        /// </summary>
        public override void Protect(string password) => Chart.Protect(Password: password, DrawingObjects: Chart.ProtectDrawingObjects, Contents: true, Scenarios: System.Type.Missing, UserInterfaceOnly: Chart.ProtectionMode);

        /// <summary>
        /// Same contract as the worksheet version: false if not protected, ReportProtectedException
        /// if unlocking fails or protection remains.
        /// </summary>
        public override bool Unprotect(string password)
        {
            if (!this.IsProtected)
                return false;
            else
            {
                try
                {
                    Chart.Unprotect(password);
                }
                catch (System.Exception x)
                {
                    throw new ReportProtectedException(x);
                }

                if (this.IsProtected)
                    throw new ReportProtectedException();
            }
            return true;
        }

        public override object GetProperty(string name) => throw new NotSupportedException("Not supported for Chart.");

        public override void SetProperty(string name, object value) => throw new NotSupportedException("Not supported for Chart.");

        public override void Activate() => Chart.Activate();

        public override void Delete() => Chart.Delete();

        protected override void Copy(object insertBefore, object insertAfter) => Chart.Copy(insertBefore, insertAfter);

        /// <summary>
        /// Drops the reference; later calls through Chart throw ObjectDisposedException.
        /// </summary>
        public override void Dispose() => _chart = null;
    }
}
