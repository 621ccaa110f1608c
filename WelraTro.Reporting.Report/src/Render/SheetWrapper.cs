using System.Collections.Generic;
using System.Diagnostics;

namespace WelraTro.Reporting.Report.Render
{
    /// <inheritdoc cref="ISheetWrapper" />
    [DebuggerDisplay("Name = {Name}, Key = {Key}")]
    public abstract class SheetWrapper<TWorkbook> : ISheetWrapper
    {
        /// <summary>
        /// Name of an excel property holding sheet key.
        /// </summary>
        public static string KeyPropertyName = "SOLRODOR_KEY";

        /// <summary>
        /// Prefix for template sheets.
        /// </summary>
        public static string TemplatePrefix = "SOLRODOR_";

        /// <summary>
        /// Underlying worksheet.
        /// </summary>
        public abstract object SheetObject { get; }

        /// <summary>
        /// State whether worksheet is protected.
        /// </summary>
        public abstract bool IsProtected { get; }

        /// <summary>
        /// Reference to workbook this sheet is in.
        /// </summary>
        public abstract TWorkbook Workbook { get; }

        /// <summary>
        /// Wrappers report the sheet wrapper type unless a subclass overrides it.
        /// </summary>
        public virtual WrapperType Type => WrapperType.Sheet;
        public virtual string Name { get; set; }
        public virtual string Key { get; set; }
        public virtual SheetVisibility Visible { get; set; }

        /// <inheritdoc />
        public virtual bool IsTemplate => IsSheetTemplate(Name);

        /// <summary>
        /// Name of active sheet.
        /// </summary>
        public abstract object ActiveSheet { get; }

        /// <summary>
        /// Formulas defined in worksheet.
        /// </summary>
        public abstract IEnumerable<string> Formulas { get; }

        /// <summary>
        /// Whether a sheet is a template or an actual report sheet.
        /// </summary>
        /// <param name="sheetName">Sheet name.</param>
        /// <returns>True when sheet is a template.</returns>
        public static bool IsSheetTemplate(string sheetName)
        {
            // Match is case-sensitive and culture-sensitive, so a name with the prefix in other
            // letter case is not a template; a null name throws.
            return sheetName.StartsWith(TemplatePrefix);
        }

        /// <summary>
        /// Cloned sheet. Binds to an existing implementation.
        /// </summary>
        public abstract ISheetWrapper Clone(string name, string password, bool visible, ISheetWrapper insertBefore = null, ISheetWrapper insertAfter = null);

        /// <inheritdoc />
        public virtual void Hide()
        {
            // Only a plainly visible sheet is hidden; a sheet already in another visibility state
            // keeps it.
            if (Visible == SheetVisibility.Visible) Visible = SheetVisibility.Hidden;
        }

        /// <inheritdoc />
        public abstract void Clear();

        /// <inheritdoc />
        public abstract void Delete();

        /// <inheritdoc />
        public abstract void Activate();

        /// <inheritdoc />
        public abstract void Protect(string password);

        /// <inheritdoc />
        public abstract bool Unprotect(string password);

        /// <inheritdoc />
        public abstract object GetProperty(string name);

        /// <inheritdoc />
        public abstract void SetProperty(string name, object value);

        /// <inheritdoc />
        public abstract void Dispose();

        /// <summary>
        /// Explicitly copies current sheet shape and content to insert position.
        /// Use SheetReuse.ByCopy to call this method.
        /// </summary>
        /// <param name="insertBefore">Target sheet name which the copy is inserted before.</param>
        /// <param name="insertAfter">Target sheet name which the copy is inserted after.</param>
        protected abstract void Copy(object insertBefore, object insertAfter);

        /// <inheritdoc />
        public abstract ISheetWrapper Copy(ISheetWrapper insertBefore, ISheetWrapper insertAfter, string password);
    }
}
