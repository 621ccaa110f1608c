/*
 * Hands out service objects by interface type. Initialize builds one report designer service from
 * a URL and two version strings, and GetService returns that single object for each of the
 * supported interfaces.
 */
using System.Collections.Generic;
using WelraTro.ReportDesigner.Shared.Services;
using WelraTro.Controls.Configuration;

namespace WelraTro.WebAdapter
{
    public sealed class Adapter : IServiceAdapter
    {
        private readonly Dictionary<System.Type, object> _serviceCache = new();

        private IReportDesignerClientService DesignerService { get; set; }

        public void Initialize(string serviceUrl, string excelVersion, string clientVersion)
        {
            DesignerService = new ReportDesignerService(serviceUrl, excelVersion, clientVersion);
        }

        public T GetService<T>() where T : class
        {
            var serviceType = typeof (T);

            if (_serviceCache.ContainsKey(serviceType)) return (T)_serviceCache[serviceType];

            // All three interface types get the same DesignerService instance, so calling
            // GetService before Initialize returns null.
            if (serviceType == typeof (IReportDesignerClientService) || serviceType == typeof (IExpressionManagementService) || serviceType == typeof(IKpiManagementService))
            {
                return (T) (object) DesignerService;
            }

            // Any other type throws rather than returning null.
            throw new System.NotSupportedException("Service not supported: " + serviceType.Name);
        }
    }
}
