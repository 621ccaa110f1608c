namespace WelraTro.Reporting.Report.Render
{
    /// <summary>
    /// Controls the visibility of an Excel Sheet
    /// </summary>
    public enum SheetVisibility
    {
        /// <summary>
        /// Sheet is visible, and selectable by the user via the Excel Worksheet tabs
        /// </summary>
        Visible = -1,
        /// <summary>
        /// Sheet is hidden, but visibility can be changed by the user using Excel tools
        /// </summary>
        Hidden = 0,
        /// <summary>
        /// Sheet is hidden and cannot be made visible via the standard Excel tools
        /// </summary>
        VeryHidden = +2
    }
}
