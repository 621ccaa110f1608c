namespace WelraTro.Reporting.Report.Definition
{
    /// <summary>
    /// Represents a Transformation operation
    /// </summary>
    public abstract class Transformation : TableSource
    {
        #region Properties

        /// <summary>
        /// Gets or sets the arguments.
        /// </summary>
        /// <value>The arguments.</value>
        public string[] Arguments { get; set; }

        #endregion
    }
}
