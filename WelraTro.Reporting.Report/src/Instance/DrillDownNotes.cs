/*
 * Flag set for drill-down notes: FiltersIgnored is bit 0x1 and None is zero.
 */
using System;

namespace WelraTro.Reporting.Report.Instance
{
    [Flags]
    public enum DrillDownNotes
    {
        None = 0,
        FiltersIgnored = 0x1,
    }
}
