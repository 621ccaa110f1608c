using System;

namespace WelraTro.Reporting.Report.Render
{
    /// <summary>
    /// Defines the various formats which can be used to output a rendered report.
    /// </summary>
    [Flags]
    [System.Runtime.Serialization.DataContract]
    public enum RenderFormats
    {
        /// <summary>
        /// Represents all types
        /// </summary>
        [System.Runtime.Serialization.EnumMember] All = -1,
        /// <summary>
        /// No format specified
        /// </summary>
        [System.Runtime.Serialization.EnumMember] None = 0,
        /// <summary>
        /// The rendered document will save as a Excel Open File Format
        /// </summary>
        [System.Runtime.Serialization.EnumMember] Xlsx = 1 << 0,
        /// <summary>
        /// The rendered document will save as a Excel Legacy File Format Workbook
        /// </summary>
        [System.Runtime.Serialization.EnumMember] Xls = 1 << 1,
        /// <summary>
        /// The rendered document will save as format that can be viewed via Adobe Acrobat Reader
        /// </summary>
        [System.Runtime.Serialization.EnumMember] Pdf = 1 << 2,
        /// <summary>
        /// The rendered document will save as Single File Web Page, which is a self-contained file format that combines all the associated files and resources into a single MIME encoded-file, aimed at solving the problem of Web pages and their images not saving together.
        /// </summary>
        [System.Runtime.Serialization.EnumMember] Html = 1 << 3,
        /// <summary>
        /// The rendered document will save as Single File Web Page, which is a self-contained file format that combines all the associated files and resources into a single MIME encoded-file, aimed at solving the problem of Web pages and their images not saving together.
        /// </summary>
        [System.Runtime.Serialization.EnumMember] Mht = 1 << 4,
        /// <summary>
        /// The rendered document will save as Open XML Paper Specification (XPS) document
        /// </summary>
        [System.Runtime.Serialization.EnumMember] Xps = 1 << 5,
        /// <summary>
        /// The rendered document will save as png
        /// </summary>
        [System.Runtime.Serialization.EnumMember] Png = 1 << 6,
        /// <summary>
        /// The rendered document will save as tif
        /// </summary>
        [System.Runtime.Serialization.EnumMember] Tif = 1 << 7,
        /// <summary>
        /// The rendered document will save as gif
        /// </summary>
        [System.Runtime.Serialization.EnumMember] Gif = 1 << 8,
        /// <summary>
        /// The rendered document will save as jpg
        /// </summary>
        [System.Runtime.Serialization.EnumMember] Jpg = 1 << 9,
        /// <summary>
        /// The rendered document will save as a Open XML Excel Macro Enabled File
        /// </summary>
        [System.Runtime.Serialization.EnumMember] Xlsm = 1 << 10,
        /// <summary>
        /// The cell and column definitions included in the report will be used to generate a writeback JSON file
        /// </summary>
        [System.Runtime.Serialization.EnumMember] GenerateWriteback = 1 << 25,
        /// <summary>
        /// The rendering will be used for extraction of data where formatting is not important. This will excurage render time.
        /// </summary>
        [System.Runtime.Serialization.EnumMember] AllowFastRendering = 1 << 27,
        /// <summary>
        /// Specifies all bits which are modifications to the rendering not affecting the published format, but output behaviour. 
        /// This is used to turn rendering modifiers on/off when merging files later in the rendering process
        /// </summary>
        [System.Runtime.Serialization.EnumMember] Modifiers = GenerateWriteback | AllowFastRendering
    }
}
