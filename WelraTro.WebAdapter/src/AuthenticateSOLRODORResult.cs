/*
 * Holds the result of a tenant login: the success and one-time-password flags, the signed-in
 * user's identity, and a recommended ping interval.
 */
namespace WelraTro.WebAdapter
{
    public class AuthenticateSOLRODORResult
    {
        public bool Success { get; set; }
        public bool RequiresOTP { get; set; }
        public bool OTPNotSetup { get; set; }
        public string ReturnUrl { get; set; }
        public System.Guid UserId { get; set; }
        public string Username { get; set; }
        public string UserDisplayName { get; set; }
        public string TenantName { get; set; }
        public int RecommendedPingInterval { get; set; }
    }
}
