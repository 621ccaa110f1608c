/*
 * Finds the native window handle of a workbook, picking the lookup by Excel's major version.
 */
using System;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;

using Version = System.Version;

namespace WelraTro.ReportDesigner
{
    public static class WorkbookExtensions
    {
        public static bool TryGetWindowHandle(this Excel.Workbook wb, out int windowHandle)
        {
            var excelVersion = new Version(wb.Application.Version);
            if (excelVersion.Major > 14) // beyond Excel 2010
            {
                // A workbook with no window yields false and a handle of -1.
                if (wb.Windows.Count == 0)
                {
                    windowHandle = -1;
                    return false;
                }

                windowHandle = wb.Windows[1].Hwnd;
                return true;
            }

            // Older versions: searches all application windows for a caption exactly equal to the
            // workbook name; First throws when none matches, so this path returns true or throws.
            var windows = wb.Application.Windows.Cast<Excel.Window>().ToArray();
            windowHandle = windows.First(w => w.Caption.Equals(wb.Name)).Hwnd;
            return true;
        }
    }
}
