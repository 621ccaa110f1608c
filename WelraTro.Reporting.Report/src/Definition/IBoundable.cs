namespace WelraTro.Reporting.Report.Definition
{
    /// <summary>
    /// Defines aspects of a Definition Item which can be positioned within a Report Instance
    /// </summary>
    public interface IBoundable
    {
        /// <summary>
        /// Gets the bounds.
        /// </summary>
        /// <value>The bounds.</value>
        ItemBounds Bounds { get; }
    }
}
