using System;

namespace WelraTro.Reporting.Report.Render
{
    /// <summary>
    /// Describes the types of files which can be output from the report rendering process.
    /// </summary>
    [Flags]
    public enum RenderTypes
    {
        /// <summary>
        /// Represents all rendering types
        /// </summary>
        All = -1,
        /// <summary>
        /// No rendering type specified
        /// </summary>
        None = 0,
        /// <summary>
        /// The rendered document will save as a bitmap format file
        /// </summary>
        Bitmap = 1 << 0,
        /// <summary>
        /// The rendered document will be a plain text file
        /// </summary>
        TextFile = 1 << 1,
        /// <summary>
        /// The rendered document will be a binary file, which could be a fixed-layout document such as PDF and XPS
        /// </summary>
        BinaryFile = 1 << 2,
        /// <summary>
        /// The rendered document will be an excel worksheet
        /// </summary>
        ExcelSheet = 1 << 3,
        /// <summary>
        /// The rendered document will be a legacy excel default format
        /// </summary>
        ExcelBook = 1 << 4
    }
}
