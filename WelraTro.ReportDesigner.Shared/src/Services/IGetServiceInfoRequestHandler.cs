/*
 * Declares one call that turns a service-info request into its result.
 */
using WelraTro.ReportDesigner.Shared.ViewModels.Api;

namespace WelraTro.ReportDesigner.Shared.Services
{
    public interface IGetServiceInfoRequestHandler
    {
        GetServiceInfoResult GetServiceInfo(GetServiceInfoRequest args);
    }
}
