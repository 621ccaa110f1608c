/*
 * Scans worksheet cell formulas for the add-in's worksheet functions and turns each call into a
 * CellInfo. Each CellInfo describes a parameter, a cell reference, a named function or a dimension
 * attribute, and its module and group details are resolved from the supplied MetaInfo.
 * MappingCell.Create returns null when a cell has nothing to map. MappingCells gathers the
 * resulting cells and can tell whether any of them touches a measure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Excel;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Report.Excel;
using WelraTro.Reporting.Rql;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.Toolkit;

namespace WelraTro.ReportDesigner
{
    /// <summary>
    /// Holds the result of one matched function call; which properties are filled depends on Type,
    /// as set in ParseElements.
    /// </summary>
    class CellInfo : AttributeInfo
    {
        public ExcelFunctionType Type { get; set; }
        public ReferenceType ReferenceType { get; set; }
        public string ReferenceCell { get; set; }
        public string GroupName { get; set; }
        public ModuleInfo ModuleInfo { get; set; }
        public FunctionNode FunctionNode { get; set; }
    }

    class MappingCell
    {
        private readonly List<CellInfo> m_elements = new List<CellInfo>();

        private MappingCell(MatchCollection matches, MetaInfo meta, int row, int column, string formula)
        {
            Row = row;
            Column = column;
            Formula = formula;
            ParseElements(matches, meta);
        }

        internal int Row { get; set; }
        internal int Column { get; set; }
        internal string Formula { get; set; }

        internal IEnumerable<CellInfo> Elements => m_elements;

        internal static MappingCell Create(MetaInfo meta, Range cell)
        {
            // Formula is read with an as cast, so a non-string value gives null and the cell
            // yields no MappingCell.
            return Create(meta, cell.Row, cell.Column, cell.Formula as string);
        }

        internal static MappingCell Create(MetaInfo meta, int row, int column, string formula)
        {
            // Null or empty formulas and formulas with no regex match both return null rather than
            // an empty mapping.
            if (!String.IsNullOrEmpty(formula))
            {
                var matches = ExcelFunctions.RegexParams.Matches(formula);
                if (matches.Count > 0)
                {
                    return new MappingCell(matches, meta, row, column, formula);
                }
            }
            return null;
        }

        public override string ToString()
        {
            return ExcelAddress.ToRangeString(Row, Column) + " " + Formula;
        }

        private void ParseElements(MatchCollection matches, MetaInfo meta)
        {
            m_elements.Clear();
            foreach (Match match in matches)
            {
                var elm = new CellInfo();
                // The Function group of the match selects the element kind; anything other than
                // the three named functions is treated as an attribute lookup.
                if (match.Result("${Function}") == "SOLRODORPar")
                {
                    elm.Name = match.Result("${Name}");
                    elm.Type = ExcelFunctionType.Parameter;
                }
                else if (match.Result("${Function}") == "SOLRODORRef")
                {
                    elm.ReferenceCell = match.Result("${Range}");
                    string type = match.Result("${Type}");
                    // Auto is passed as the fallback value for the Type text.
                    elm.ReferenceType = type.EnumParse(ReferenceType.Auto);
                    elm.Type = ExcelFunctionType.Reference;
                }
                else if (match.Result("${Function}") == "SOLRODORFunc")
                {
                    string name = match.Result("${Name}");
                    // The lookup result is cast directly: a null result stays null, and any other
                    // value that is not a FunctionNode throws. Function elements take their module
                    // info from the period info.
                    elm.FunctionNode = (FunctionNode)meta.Functions.Find(name);
                    elm.ModuleInfo = meta.GetPeriodInfo();
                    elm.GroupName = meta.GetGroupName(elm.ModuleInfo);
                    elm.Name = name;
                    elm.Type = ExcelFunctionType.Function;
                }
                else
                {
                    var attr = new AttributeInfo(match.Result("${Dimension}"), match.Result("${Attribute}"));
                    // KPI attributes are looked up by name, and all other attributes by unique
                    // name.
                    elm.ModuleInfo = attr.IsKPI ? meta.GetKpiInfo(attr.Name) : meta.GetModuleInfo(attr.UniqueName);
                    elm.GroupName = meta.GetGroupName(attr);
                    elm.DimensionName = attr.DimensionName;
                    elm.Name = attr.Name;
                    elm.Type = ExcelFunctionType.Get;
                }
                m_elements.Add(elm);
            }
        }
    }

    class MappingCells : List<MappingCell>
    {
        /// <summary>
        /// True when any element of any cell resolved to module info whose attribute type is
        /// Measure; parameter and reference elements never have ModuleInfo set, so they never
        /// count.
        /// </summary>
        public bool HasMeasure => this.SelectMany(i => i.Elements).Any(i => i.ModuleInfo != null && i.ModuleInfo.AttributeType == ModuleAttributeType.Measure);

        public override string ToString()
        {
            var result = new StringBuilder(32);
            foreach (var item in this)
            {
                result.AppendLine(item.ToString());
            }
            return result.ToString();
        }
    }
}
