using System.IO;

namespace WelraTro.Reporting.Report
{
    /// <summary>
    /// Defines the service to merge sheets.
    /// </summary>
    public interface ISheetMerger
    {
        /// <summary>
        /// Merges the specified stream into another.
        /// </summary>
        /// <param name="intoContentStream">Stream content which will be used for accepting the worksheet</param>
        /// <param name="fromContentStream">Stream content from which the worksheet must be copied</param>
        /// <param name="hasMacros">Flag to indicate that the target book has macros</param>
        /// <param name="sheetNameToMerge">Name of the sheet to merge.</param>
        /// <returns>A MemoryStream containing the merged Excel Book</returns>
        MemoryStream Merge(Stream intoContentStream, Stream fromContentStream, bool hasMacros, string sheetNameToMerge = null);

        /// <summary>
        /// Determines whether this content is a valid Xlsx.
        /// </summary>
        /// <param name="content">The Excel content to check</param>
        bool IsValidXlsx(byte[] content);
    }
}
