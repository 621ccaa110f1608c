using System.Xml.Serialization;

namespace WelraTro.WebAdapter
{
    //This has to match what exists on ReportingService exactly
    [XmlRoot("LoginSOLRODORViewModel")]
    public class AuthenticateSOLRODORRequest
    {
        /// <summary>
        /// Property names must match the service's LoginSOLRODORViewModel fields. RememberMe is nullable
        /// so it can be left unset.
        /// </summary>
        public string TenantName { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool? RememberMe { get; set; }
        public string ReturnUrl { get; set; }
    }
}
