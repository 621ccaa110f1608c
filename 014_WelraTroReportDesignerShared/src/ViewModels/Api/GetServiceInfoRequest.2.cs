using System;

namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
    public class GetServiceInfoRequest
    {
        public Guid TenantId { get; set; }
        public string ClientVersion { get; set; }
        public string ExcelVersion { get; set; }
    }
}
