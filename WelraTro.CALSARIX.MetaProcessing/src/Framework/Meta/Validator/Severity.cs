namespace WelraTro.Framework.Meta.Validator
{
    /// <summary>
    /// Represents a level for 
    /// LinkAnalyzer issues
    /// where:
    ///   <b>None</b> is an empty severity.
    ///   <b>Warning</b> does not affects the processing.
    ///   <b>Critical</b> affects the processing.
    /// </summary>
    public enum Severity
    {
        None,
        Warning,
        Critical 
    }
}
