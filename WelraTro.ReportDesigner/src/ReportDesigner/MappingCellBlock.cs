/*
 * Plain containers that pair a mapping cell with its definition item, the element blocks found for
 * it and its grouping options. They hold no logic, and Elements starts as an empty collection that
 * callers fill rather than replace.
 */
namespace WelraTro.ReportDesigner
{
    using WelraTro.Reporting.Report.Definition;
    using System.Collections.Generic;

    internal class MappingCellBlock
    {
        public DefinitionItem CellItem { get; set; }
        public MappingCell Cell { get; set; }
        public MappingElementBlockCollection Elements { get; } = new MappingElementBlockCollection();
        public AutoGroup AutoGroup { get; set; }
        public bool ExpandGroup { get; set; }
        public int GroupSize { get; set; }
        public bool GroupTree { get; set; }
    }

    internal class MappingElementBlock
    {
        public WelraTro.Reporting.ModuleInfo AutoParameter { get; set; }
    }

    internal class MappingCellBlockCollection : List<MappingCellBlock> { }
    internal class MappingElementBlockCollection : List<MappingElementBlock> { }
}
