namespace WelraTro.Framework.Meta
{
    /// <summary>
    /// Defines the kind of MetaString change that happened.
    /// </summary>
    public enum ChangeType
    {
        /// <summary>
        /// None is 0, the default of an unset field.
        /// </summary>
        None,

        PropertyChanged,

        ObjectAdded
    }
}
