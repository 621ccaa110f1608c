/*
 * Adds tenant id and Excel version fields to the partial GetServiceInfoRequest.
 */
using System;

namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
    public partial class GetServiceInfoRequest
    {
        public Guid TenantId { get; set; }
        public string ExcelVersion { get; set; }
    }
}
