/*
 * Extends InstallData with serializable fields about an installation: machine and database
 * details, the last publish time, a flag for whether it succeeded, and error text.
 */
using System;

namespace WelraTro.Security
{
    [Serializable]
    public class InstalledData : InstallData
    {
        public string MacAdress { get; set; }

        public DateTime LastPublished { get; set; }

        public string DataSource { get; set; }

        public string WorkStationId { get; set; }

        public string InitialCatalog { get; set; }

        public bool IsInstalled { get; set; }

        public string ErrorMessage { get; set; }
    }
}
