/*
 * Carries the data of an Excel sheet event: SheetChangeEventArgs pairs the sheet's SheetMapping
 * with the affected Range, and SheetSelectionChangeEventArgs adds the report DefinitionItem tied
 * to a selection.
 */
using System;
using Microsoft.Office.Interop.Excel;
using System.Windows.Forms;

using WelraTro.Toolkit;
using WelraTro.Reporting.Report.Render;
using WelraTro.ReportPlayer;

using SheetMapping = WelraTro.ReportDesigner.Mapping.SheetMapping;

namespace WelraTro.ReportDesigner
{
    class SheetChangeEventArgs : EventArgs
    {
        public SheetChangeEventArgs(SheetMapping mapping, Range target)
        {
            Mapping = mapping;
            Target = target;
        }

        public SheetMapping Mapping { get; }
        /// <summary>
        /// Unlike Mapping, Target has a public setter, so a handler can replace the range after
        /// construction.
        /// </summary>
        public Range Target { get; set; }
    }

    class SheetSelectionChangeEventArgs : SheetChangeEventArgs
    {
        public SheetSelectionChangeEventArgs(SheetMapping mapping, Range target, WelraTro.Reporting.Report.Definition.DefinitionItem item)
            : base(mapping, target)
        {
            Item = item;
        }

        public WelraTro.Reporting.Report.Definition.DefinitionItem Item { get; }
    }
}
