using System;
using WelraTro.Configuration;

namespace WelraTro.Net
{
    /// <summary>
    /// Used as a setting based on the IComplexSetting interface
    /// This will store host, port, credentials for username/password to an SMTP server
    /// </summary>
    [Serializable]
    public class SmtpSettings: IComplexSetting
    {
        public string Host { get; set; }
        /// <summary>
        /// -1 means no port has been configured.
        /// </summary>
        public int Port { get; set; } = -1;
        public bool EnableSsl { get; set; }
        public string Username { get; set; }
        /// <summary>
        /// Holds the password in encrypted form, never plain text.
        /// </summary>
        public string EncryptedPassword { get; set; }
        public string Domain { get; set; }
    }
}
