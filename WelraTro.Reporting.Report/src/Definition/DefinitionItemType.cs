namespace WelraTro.Reporting.Report.Definition
{
    /// <summary>
    /// Identifies the different types of item in a Report
    /// </summary>
    public enum DefinitionItemType
    {
        /// <summary>
        /// The report
        /// </summary>
        Report,
        /// <summary>
        /// The column
        /// </summary>
        Column,
        /// <summary>
        /// The row
        /// </summary>
        Row,
        /// <summary>
        /// The cell
        /// </summary>
        Cell,
        Storage,
        Table,
        Formula,
        Elements,
    };
}
