/*
 * Holds three strings (a type, an integration and a version) and has no behaviour.
 */
using WelraTro.Toolkit;

namespace WelraTro.Tenants
{
    public class IntegrationVersion
    {
        public string Type { get; set; }
        public string Integration { get; set; }
        public string Version { get; set; }
    }
}
