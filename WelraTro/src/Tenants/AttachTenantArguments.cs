using WelraTro.Core;

namespace WelraTro.Tenants
{
    /// <summary>
    /// Tenant may be only partly filled; ConnectionArguments locates the database connection.
    /// </summary>
    public class AttachTenantArguments
    {
        /// <summary>
        /// The tenant to attach - Not necessary a fully created macro tenant; in some cases we ignore almost all properties here
        /// </summary>
        public Tenant Tenant { get; set; }

        /// <summary>
        /// Used to find db connection in configuration context
        /// </summary>
        public ConnectionArguments ConnectionArguments { get; set; }

    }
}
