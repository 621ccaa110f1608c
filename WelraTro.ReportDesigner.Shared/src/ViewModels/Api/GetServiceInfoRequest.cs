/*
 * The client name, client version and compatibility version sent when asking for service
 * information.
 */
namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
    public partial class GetServiceInfoRequest
    {
        public string ClientName { get; set; }
        public string ClientVersion { get; set; }
        public string CompatibilityVersion { get; set; }
    }
}
