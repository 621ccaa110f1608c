using System;
using System.Collections.Generic;

namespace WelraTro.Reporting.Report.Render
{
    /// <summary>
    /// Wraps an Excel sheet or chart so rendering code does not depend on the underlying Excel
    /// object model. Disposing the wrapper releases the wrapped object.
    /// </summary>
    public interface ISheetWrapper : IDisposable
    {
        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
        string Key { get; set; }
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; set; }
        /// <summary>
        /// Gets the sheetObject.
        /// </summary>
        /// <value>The ExcelSheet Object.</value>
        object SheetObject { get; }
        /// <summary>
        /// Formulas found on the sheet.
        /// </summary>
        IEnumerable<string> Formulas { get; }
        /// <summary>
        /// The setter uses SheetVisibility, whose values are Visible = -1, Hidden = 0 and
        /// VeryHidden = 2.
        /// </summary>
        SheetVisibility Visible { get; set; }
        /// <summary>
        /// True when the sheet is a template sheet.
        /// </summary>
        bool IsTemplate { get; }
        /// <summary>
        /// Tells whether SheetObject is a worksheet or a chart.
        /// </summary>
        WrapperType Type { get; }
        /// <summary>
        /// True while password protection is active; Unprotect returns false when it fails.
        /// </summary>
        bool IsProtected { get; }
        /// <summary>
        /// The Excel Sheet which is currently active in the Book the sheet is linked to
        /// </summary>
        object ActiveSheet { get; }
        /// <summary>
        /// Makes this sheet the active sheet in its book, which changes ActiveSheet.
        /// </summary>
        void Activate();
        /// <summary>
        /// Removes the sheet from its book, so the wrapper should not be used afterwards.
        /// </summary>
        void Delete();
        /// <summary>
        /// Mark this sheet as hidden
        /// </summary>
        void Hide();
        /// <summary>
        /// Places a password based protection lock on the Excel Sheet 
        /// </summary>
        /// <param name="password">The password with which to Lock the sheet</param>
        void Protect(string password);
        /// <summary>
        /// Removes password protection on this sheet.
        /// </summary>
        /// <param name="password">The password with which to unlock the sheet</param>
        /// <returns>True if the sheet was successfully unprotected</returns>
        bool Unprotect(string password);
        /// <summary>
        /// Gets the requested Sheet Property
        /// </summary>
        /// <param name="name">name of the property</param>
        /// <returns>Returns requested sheet property</returns>
        object GetProperty(string name);

        /// <summary>
        /// Sets the requested Sheet Property
        /// </summary>
        /// <param name="name">name of the property</param>
        /// <param name="value">value of the property</param>
        void SetProperty(string name, object value);

        /// <summary>
        /// Clears the sheet contents while the sheet itself stays in the book.
        /// </summary>
        void Clear();

        /// <summary>
        /// Clones the sheet. The sheet is the same type as the original but with a new name.
        /// Optionally it can be inserted before or after another sheet
        /// </summary>
        /// <param name="name">The name of the new sheet</param>
        /// <param name="password">Password to protect the sheet</param>
        /// <param name="visible">Controls if the sheet is visible</param>
        /// <param name="insertBefore">When set the sheet will be inserted before the sheet passed</param>
        /// <param name="insertAfter">When set the sheet will be inserted after the sheet passed</param>
        /// <returns>New sheet with same Excel Object as cloned sheet</returns>
        ISheetWrapper Clone(string name, string password, bool visible, ISheetWrapper insertBefore = null, ISheetWrapper insertAfter = null);
    }
}
