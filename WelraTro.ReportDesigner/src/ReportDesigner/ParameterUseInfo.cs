/*
 * Tallies where a parameter is used across filters, mappings, meta parameters and
 * SolrodorGetParameterEntries.
 */
namespace WelraTro.ReportDesigner
{
    using WelraTro.Reporting;
    using WelraTro.Reporting.Report.Definition;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    [DebuggerDisplay("UseCount={UseCount}")]
    internal class ParameterUseInfo
    {
        /// <summary>
        /// Recomputed on each read by summing all four sources, so 2 filters, 1 mapping, 0 meta
        /// parameters and 3 entries give 6. Mappings and MetaParameters are enumerated again on
        /// each read.
        /// </summary>
        public int UseCount
        {
            get { return Filters.Count + Mappings.Count() + MetaParameters.Count() + SolrodorGetParameterEntries; }
        }

        public ExpressionInfoCollection Filters { get; set; }
        public IEnumerable<Action> Mappings { get; set; }
        public int SolrodorGetParameterEntries { get; set; }
        public IEnumerable<MetaParameterItem> MetaParameters { get; set; }
    }
}
