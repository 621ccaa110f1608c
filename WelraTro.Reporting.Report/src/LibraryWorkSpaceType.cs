namespace WelraTro.Reporting.Report
{
    /// <summary>
    /// Built-in library group type names, passed as the type string to CreateReport and GetReports;
    /// other product specifiers may be used as well.
    /// </summary>
    public static class LibraryWorkSpaceType
    {
        /// <summary>
        /// Report
        /// </summary>
        public const string Report = "Report";
        /// <summary>
        /// Budget
        /// </summary>
        public const string Budget = "Budget";
    }
}
