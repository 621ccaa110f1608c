using System.Xml.Serialization;

namespace WelraTro.WebAdapter
{
    //This has to match what exists on ReportingService exactly
    [XmlRoot("LoginISViewModel")]
    public class AuthenticateIdentityRequest
    {
        /// <summary>
        /// Property names are the serialized element names the service expects; renaming one breaks
        /// the login.
        /// </summary>
        public string Username { get; set; }
        public string Password { get; set; }
        public string ReturnUrl { get; set; }
    }
}
