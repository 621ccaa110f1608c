namespace WelraTro.Reporting.Report.Definition
{
    /// <summary>
    /// Describes a range of Report Items
    /// </summary>
    public interface IItemRange
    {
        /// <summary>
        /// Gets the from.
        /// </summary>
        /// <value>The from.</value>
        int From { get; }
        /// <summary>
        /// Gets to.
        /// </summary>
        /// <value>To.</value>
        int To { get; }
        /// <summary>
        /// Gets the size.
        /// </summary>
        /// <value>The size.</value>
        int Size { get; }
    }
}
