/*
 * Bit flags selecting metadata kinds, so values combine with |; several later names are aliases
 * that reuse existing bits.
 */
using System;

namespace WelraTro.ReportDesigner.Shared.ViewModels.Windows
{
    [Flags]
    public enum MetaInfoTypes
    {
        None = 0,
        Modules = 1,
        KPIs = 2,
        Trees = 4,
        Parameters = 8,
        Functions = 16,
        AccessModules = 32,
        DrillToDefinitions = 64,
        Expressions = 128,
        /// <summary>
        /// ~None is all ones; shifting left by 8 clears the low 8 bits, and inverting leaves just
        /// those bits, 255, covering Modules through Expressions.
        /// </summary>
        All = ~(~None << 8),
        Kpis = KPIs,
        Dimensions = Modules,
        Patterns = KPIs,
        Blocks = Expressions,
        Rules = Functions,
        Lookup = Modules,
        TextOnly = Modules,
        Subreports = Expressions,
        WithExpressions = Modules | Expressions
    }
}
