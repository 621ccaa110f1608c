namespace WelraTro.Toolkit
{
    /// <summary>
    /// The EditType enumeration specifies how a data item in a collection
    /// will be updated.
    /// </summary>
    public enum EditType
    {
        /// <summary>
        /// The item is not to be updated.
        /// </summary>
        None,

        /// <summary>
        /// The item will be added to the collection.
        /// </summary>
        Add,

        /// <summary>
        /// The item will be edited in the collection.
        /// </summary>
        Edit,

        /// <summary>
        /// The item will be deleted from the collection.
        /// </summary>
        Delete
    }

    /// <summary>
    /// The ObjectToStringFlags enumeration provides
    /// flags that are used to determine which 
    /// components of an instantiated <see cref="Type"/>
    /// should be returned as part of the
    /// <see cref="ObjectExtensions.ToString(Object,ObjectToStringFlags)"/>
    /// call.
    /// </summary>
    [System.Flags]
    public enum ObjectToStringFlags
    {
        /// <summary>
        /// Member kind and visibility are separate bits, so a useful value combines at least one of
        /// each.
        /// </summary>
        Fields = 1024,
        Properties = 4096,

        Public = 16,
        NonPublic = 32,

        /// <summary>
        /// Gets all public fields and properties.
        /// </summary>
        Default = Fields | Properties | Public,
        AllFields = Fields | NonPublic | Public,
        AllProperties = Properties | NonPublic | Public,
        /// <summary>
        /// This is the same value as Default.
        /// </summary>
        AllPublic = Fields | Properties | Public,
        AllNonPublic = Fields | Properties | NonPublic,
        /// <summary>
        /// Gets all fields and properties, regardless of
        /// scope.
        /// </summary>
        All = Fields | Properties | NonPublic | Public
    }
    /// <summary>
    /// The TextBoxFormat enumeration provides flags for indicating whether
    /// an implementing <see cref="Control"/> is restricted to specific numeric
    /// types.
    /// </summary>
    public enum TextBoxFormat
    {
        String = 0,
        Integer = 1,
        Float = 2
    }

    public enum DefaultableBoolean
    {
        /// <summary>
        /// Default is -1 so that False and True stay at 0 and 1, matching a bool cast to an int.
        /// </summary>
        Default = -1,
        False,
        True
    }
}
