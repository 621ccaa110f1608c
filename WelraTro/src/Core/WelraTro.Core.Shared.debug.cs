/*
 * Holds the values needed to build a database connection: server, database name, credentials and
 * two authentication switches.
 */
using System.Diagnostics;

namespace WelraTro.Core
{
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class ConnectionArguments
    {
        public string Server { get; set; }
        public string DatabaseName { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool IntegratedSecurity { get; set; }
        public bool EnableActiveDirectoryManagedIdentity { get; set; }
    }
}
