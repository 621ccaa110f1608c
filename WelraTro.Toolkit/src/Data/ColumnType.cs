namespace WelraTro.Toolkit.Data
{
    /// <summary>
    /// The table type can be determined looking at the
    /// columns.
    /// </summary>
    public enum ColumnType
    {
        Id,
        Key,
        /// <summary>
        /// The column kinds are Id, Key and Other.
        /// </summary>
        Other
    }
}
