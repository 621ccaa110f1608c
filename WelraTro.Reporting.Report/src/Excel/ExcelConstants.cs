namespace WelraTro.Reporting.Report.Excel
{
	public static class ExcelConstants
	{
        /// <summary>Maximum number of rows in a sheet.</summary>
        public const int MAX_ROWS = 1048576;
        /// <summary>Maximum number of total columns in a sheet</summary>
        public const int MAX_COLUMNS = 16384;
		/// <summary>Maximum number of arguments.</summary>
        public const int MAX_ARGUMENTS = 30;
        /// <summary>
        /// This is the longest range text allowed.
        /// </summary>
        public const int MAX_RANGE_STRING = 255;
		/// <summary>
		/// This is the most areas a single named range may contain.
		/// </summary>
		public const int MAX_NAMED_RANGE_AREAS = 1637;
        /// <summary>
        /// This is the longest formula text allowed.
        /// </summary>
        public const int MAX_FORMULA_LENGTH = 8191;
        /// <summary>
        /// Sheet names may be at most this many characters.
        /// </summary>
        public const int MAX_SHEETNAME_LENGTH = 31;
		
		/// <summary>Use a comma as the system level list separator.</summary>
        public const string SystemListSeparator = ",";
		
		/// <summary>Characters invalid as Sheet names</summary>
		public static readonly char[] INVALID_SHEET_CHARACTERS = { '\"', '\\', '/', '[', ']', '?', '\'', '*', ':' };
	}
}
