/*
 * Maps Excel worksheets to SheetMapping objects through a key stored on the worksheet itself, so a
 * renamed sheet keeps its mapping. GetKey reads that key or creates and writes one, and the
 * indexer, Contains and Remove all look sheets up through it, while Clear disposes every mapping
 * before emptying the list.
 */
using Microsoft.Office.Interop.Excel;
using WelraTro.Toolkit;
using System;
using System.Linq;

namespace WelraTro.ReportDesigner.Mapping
{
    using WelraTro.Reporting.Report.Render;
    using WelraTro.ReportPlayer;
    using static WelraTro.ReportPlayer.Logger;

    internal class SheetMappingCollection : NamedList<SheetMapping>
    {
        private readonly DesignEnvironment _environment;

        internal SheetMappingCollection(DesignEnvironment environment)
        {
            _environment = environment;
        }

        internal void Clear()
        {
            foreach (var sheet in this)
                sheet.Dispose();

            base.Clear();

            // Forcing a collection and waiting for finalizers right after disposal lets objects
            // released by the disposed mappings be finalized now instead of at some later
            // collection.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        internal SheetMapping this[Worksheet ws]
        {
            get
            {
                var key = GetKey(ws);
                // The key survives renames, so a found mapping gets its SheetName refreshed on
                // each access: a sheet keyed "Sheet1_…" and renamed to "Sales" comes back with
                // SheetName "Sales".
                var sm = base[key];

                if (sm != null)
                    sm.SheetName = ws.Name;
                else
                    sm = Add(key, ws.Name);

                return sm;
            }
        }

        internal bool Contains(Worksheet ws)
        {
            // GetKey writes a new key to a sheet that has none, so even this check changes an
            // unkeyed worksheet.
            var key = GetKey(ws);

            return base.Contains(key);
        }

        private SheetMapping Add(string key, string name)
        {
            ReportingApp.LogInfo("Adding SheetMapping for Worksheet '{0}'", name);
            var sm = new SheetMapping(this._environment, key, name);
            base.Add(sm);

            return sm;
        }

        private static string GetKey(Worksheet ws)
        {
            var key = ExcelHelper.GetProperty(ws, SheetWrapper<Microsoft.Office.Interop.Excel.Workbook>.KeyPropertyName) as string;

            if(string.IsNullOrEmpty(key))
            {
                // The name is only a readable prefix; the GUID keeps keys unique, so two sheets
                // named "Data" in different workbooks still get different keys.
                key = $"{ws.Name}_{Guid.NewGuid()}";
                ExcelHelper.SetProperty(ws, SheetWrapper<Microsoft.Office.Interop.Excel.Workbook>.KeyPropertyName, key);
            }

            return key;
        }

        internal bool Remove(Worksheet ws)
        {
            var key = GetKey(ws);

            return Remove(key);
        }
    }
}
