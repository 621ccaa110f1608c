/*
 * Wraps one Excel workbook together with the designer add-in so report code can read its names,
 * paths and protection, keep document properties, store report XML in custom XML parts, list
 * instance sheets and take screenshots. The workbook given to the constructor is the identity of
 * the context: Key and GetKey both return it. Property writes go through SetProperty, which
 * GetEmbeddedXml also reaches via WorkbookProperties when it moves a report definition into a new
 * part. Screenshots pass through the clipboard, falling back from a bitmap to an enhanced
 * metafile.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

using WelraTro.Toolkit;
using WelraTro.Reporting.Report;
using WelraTro.Reporting.Report.Definition;
using WelraTro.ReportPlayer;
using WelraTro.Reporting.Report.Render;

namespace WelraTro.ReportDesigner
{
    using Core = Microsoft.Office.Core;

    #region Context

    /// <summary>
    /// A common context used to render the report.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{WorkbookName}")]
    internal class ExcelContext : IExcelContext, IBudgetContext, IDocumentProperties, IKeyedObject<Excel.Workbook>
    {
        /// <summary>
        /// Workbook that every member reads or writes; also the key of this context.
        /// </summary>
        private readonly Excel.Workbook _wb;
        /// <summary>
        /// Supplies the renderer factory and the Excel window handle.
        /// </summary>
        private readonly DesignerAddIn _addIn;

        internal ExcelContext(Excel.Workbook wb, DesignerAddIn addIn)
        {
            _wb = wb;
            _addIn = addIn;
        }

        #region IKeyedObject

        public object Key
        {
            get { return _wb; }
        }

        #endregion

        #region IExcelContext Members

        public object Workbook
        {
            get { return _wb; }
        }

        public string WorkbookName
        {
            get { return _wb.Name; }
        }

        public string WorkbookPath
        {
            get { return _wb.Path; }
        }

        public string WorkbookFullName
        {
            get { return _wb.FullName; }
        }

        public IExcelRenderer CreateRenderer()
        {
            return _addIn.DesignerApp.CreateRenderer();
        }

        public IWin32Window ExcelWindow
        {
            get
            { 
                return _addIn.ExcelWindow;
            }
        }

        public bool IsProtected
        {
            get
            {
                // Returns true as soon as the structure or any one worksheet is protected; it
                // returns false only after checking every sheet.
                if (_wb.ProtectStructure) return true;
                foreach (Excel.Worksheet ws in _wb.Worksheets)
                {
                    if (ws.ProtectContents) return true;
                }
                return false;
            }
        }

        /// <remarks>
        /// Designer uses the saved status of the workbook 
        /// to determine whether the report need to be refreshed.
        /// When the user changes the value, the report is marked dirty.
        /// Not to be used for setting dirty flag. Use Report.ReportDirty instead.
        /// </remarks>
        public void SetModified(bool value)
        {
            // Inverts the flag: SetModified(true) sets Saved to false, so Excel treats the
            // workbook as unsaved.
            _wb.Saved = !value;
        }

        public void SetCursor(Cursor cursor)
        {
            // Goes through the global add-in instance rather than the _addIn field.
            var addIn = Globals.ThisAddIn;
            addIn.SetCursor(cursor);
        }

        public string GetEmbeddedXml(string partId)
        {
            string xml = null;
            // Looks the part up by id first; the scan below runs only when no part has that id.
            var part = _wb.CustomXMLParts.SelectByID(partId);
            if (part == null)
            {
                foreach (dynamic xmlPart in _wb.CustomXMLParts)
                {
                    // Null XML is read as empty so Contains can run on it.
                    xml = (xmlPart.XML ?? string.Empty);

                    if (xmlPart.BuiltIn == false &&
                        xml.Contains("<ReportDefinition"))
                    {
                        // The matching part is deleted and re-added under a new id, which is
                        // written back to ReportXmlID; the loop breaks right after, so the
                        // collection is not enumerated further once it has changed.
                        xmlPart.Delete();
                        var id = SetEmbeddedXml(xml);
                        // restore document property value
                        WorkbookProperties.SetProperty("ReportXmlID", DocumentPropertyType.Text, id); 
                        break;
                    }
                    // Cleared so the XML of a part that did not match is never returned.
                    xml = null;
                }
            }
            else
            {
                xml = part.XML;
            }
            // Null when no part matched, including when the scan finds no report definition.
            return xml;
        }

        /// <summary>
        /// Adds a new part holding xml and returns the id Office assigns to it.
        /// </summary>
        public string SetEmbeddedXml(string xml)
        {
            return _wb.CustomXMLParts.Add(xml).Id;
        }

        public IEnumerable<Excel._Worksheet> InstanceSheets
        {
            get
            {
                // Count is read once and indexes are 1-based, as in Excel collections; the getter
                // is lazy, so sheets are read only as the caller enumerates.
                int sheetCount = _wb.Worksheets.Count;
                for (int i = 1; i <= sheetCount; i++)
                {
                    Excel._Worksheet ws = _wb.Worksheets[i] as Excel._Worksheet;
                    // Skips items that are not worksheets and any sheet whose name SheetWrapper
                    // marks as a template.
                    if (ws != null && !SheetWrapper<Excel.Workbook>.IsSheetTemplate(ws.Name)) yield return ws;
                }
            }
        }

        /// <summary>
        /// Get a screenshot of the workbook.
        /// </summary>
        /// <param name="usedRange">use used range instead of selection</param>
        public Image GetScreenShot(bool usedRange)
        {
            (usedRange ? ExcelHelper.Default.UsedRange : ExcelHelper.Default.Selection).CopyPicture(Excel.XlPictureAppearance.xlScreen, Excel.XlCopyPictureFormat.xlBitmap);
            // CopyPicture above puts the used range or selection of ExcelHelper.Default, not of
            // _wb, on the clipboard as a bitmap; GetImage returns null when no bitmap is there.
            Image ret = Clipboard.GetImage();
            if (ret == null)
            {
                // Falls back to an enhanced metafile and returns null when that format is missing
                // too.
                Metafile enh = GetEnhMetafileOnClipboard();
                if (enh == null) return null;
                ret = new Bitmap(enh.Width, enh.Height);
                Graphics g = Graphics.FromImage(ret);
                // The bitmap is filled white first so areas the metafile leaves undrawn come out
                // white rather than transparent.
                Brush b = Brushes.White;
                Rectangle rect = new Rectangle(0, 0, ret.Width, ret.Height);
                g.FillRectangle(b, rect);
                g.DrawImage(enh, rect);
            }
            return ret;
        }

        /// <summary>
        /// Identifier of the enhanced-metafile clipboard format used by the Win32 clipboard calls
        /// below.
        /// </summary>
        const int CF_ENHMETAFILE = 14;

        [DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll")]
        static extern bool OpenClipboard(int hWnd);
        [DllImport("user32.dll")]
        static extern void CloseClipboard();
        [DllImport("user32.dll")]
        static extern int IsClipboardFormatAvailable(int wFormat);
        [DllImport("user32.dll")]
        static extern IntPtr GetClipboardData(int wFormat);


        static Metafile GetEnhMetafileOnClipboard()
        {
            int hWnd = GetForegroundWindow().ToInt32();
            Metafile enh = null;
            // If the clipboard cannot be opened, nothing is read and null is returned.
            if (OpenClipboard(hWnd))
            {
                try
                {
                    if (IsClipboardFormatAvailable(CF_ENHMETAFILE) != 0)
                    {
                        // Passing false keeps the Metafile from deleting the handle, which stays
                        // owned by the clipboard.
                        enh = new Metafile(GetClipboardData(CF_ENHMETAFILE), false);
                    }
                }
                finally
                {
                    // Closed in finally so the clipboard is released even if creating the Metafile
                    // throws.
                    CloseClipboard();
                }
            }
            return enh;
        }
        #endregion

        #region IDocumentProperties members

        /// <summary>
        /// Returns the context itself, so property calls land in the methods below.
        /// </summary>
        public IDocumentProperties WorkbookProperties
        {
            get { return this; }
        }

        public bool HasProperty(string propertyName)
        {
            return ExcelHelper.HasProperty(_wb, propertyName);
        }

        public object GetProperty(string propertyName)
        {
            return ExcelHelper.GetProperty(_wb, propertyName);
        }

        public void SetProperty(string propertyName, DocumentPropertyType type, object value)
        {
            Core.MsoDocProperties skype;
            // Maps the designer's property type onto the Office type; Text and any unlisted value
            // fall to the string type, as for the ReportXmlID write in GetEmbeddedXml.
            switch(type)
            {
                case DocumentPropertyType.Date:
                    skype = Core.MsoDocProperties.msoPropertyTypeDate;
                      break; 
                case DocumentPropertyType.Number:
                    skype = Core.MsoDocProperties.msoPropertyTypeNumber;
                      break; 
                case DocumentPropertyType.YesNo:
                    skype = Core.MsoDocProperties.msoPropertyTypeBoolean;
                      break;
                default:
                    skype = Core.MsoDocProperties.msoPropertyTypeString;
                      break; 
            }

            ExcelHelper.SetProperty(_wb, propertyName, skype, value);
        }
        #endregion

        #region IKeyedObject<Excel.Workbook> Members

        Excel.Workbook IKeyedObject<Excel.Workbook>.GetKey()
        {
            // Same workbook as Key, cast back from object.
            return (Excel.Workbook)Key;
        }
        #endregion
    }
    #endregion
}
