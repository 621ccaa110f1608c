namespace WelraTro.Tenants
{
    /// <summary>
    /// Note: These values match the ordering of the IsStart, IsSmart, and IsComplete columns on the tblTenant table,
    /// so any changes to this enum will need a corresponding change to the database schema
    /// This enum is also used in WelratroPluginSecurity.LicenseAuthorization, so consider that code for any changes here
    /// </summary>
    public enum TenantLevel
    {
        /// <summary>
        /// The numeric values 0, 1 and 2 follow the tenant table column order, so members must not
        /// be reordered or inserted.
        /// </summary>
        Start,
        Smart,
        Complete
    }

    /// <summary>
    /// These strings match the names of the TenantLevel members.
    /// </summary>
    public static class TenantType
    {
        public const string Smart = "Smart";
        public const string Complete = "Complete";
        public const string Start = "Start";
    }
}
