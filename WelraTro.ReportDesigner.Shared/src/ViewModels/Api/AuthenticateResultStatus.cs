/*
 * Outcome codes for authentication; zero, the default value, means Unknown.
 */
namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
    public enum AuthenticateResultStatus
    {
        Unknown = 0,
        OK = 1,
        AuthenticationFailed = 2,
        NoPermission = 3,
        Error = 4
    }
}
