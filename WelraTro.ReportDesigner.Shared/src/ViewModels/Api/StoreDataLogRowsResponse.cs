using System.Collections.Generic;

namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
    /// <summary>
    /// One page of storage log rows; TotalRows is the full count, which may exceed the number of
    /// rows returned.
    /// </summary>
    public class StoreDataLogRowsResponse
    {
        public IEnumerable<StorageLogRow> Rows { get; set; }
        public int TotalRows { get; set; }
    }
    public class StorageLogRow
    {
        /// <summary>
        /// Index of the report factor selecting the data
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// Action taking place (read, write, insert, modify)
        /// </summary>
        public string Action { get; set; }
        /// <summary>
        /// dimension combination referring to (comma-separated)
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// value written or inserted (empty for read)
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// Value before update
        /// </summary>
        public string FormerValue { get; set; }
        /// <summary>
        /// Dimension if applicable
        /// </summary>
        public string Dimension { get; set; }
        /// <summary>
        /// Row Id if applicable (for data insert)
        /// </summary>
        public string RowId { get; set; }
    }
}
