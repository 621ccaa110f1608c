namespace WelraTro.Reporting.Report.Render
{
    /// <summary>
    /// Controls the type of the sheet wrapper, this can be a sheet or a chart
    /// </summary>
    public enum WrapperType
    {
        /// <summary>
        /// Linked Excel Sheet Wrapper represents a standard Excel Worksheet
        /// </summary>
        Sheet,
        /// <summary>
        /// Linked Excel Sheet wrapper represents as Excel Chart Object
        /// </summary>
        Chart
    }
}
