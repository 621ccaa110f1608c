/*
 * Service status, message, name and versions returned to the client, with the designer's version,
 * address and help address.
 */
using System;

namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
    public class GetServiceInfoResult
    {
        /// <summary>
        /// Starts at 1 unless something assigns a different value.
        /// </summary>
        public int ReportDesignerApiVersion { get; set; } = 1;
        public ServiceStatus Status { get; set; }
        public string Message { get; set; }
        public string ServiceName { get; set; }
        public string ServiceVersion { get; set; }
        public string CompatibilityVersion { get; set; }
        public Version ReportDesignerVersion { get; set; }
        public string ReportDesignerUrl { get; set; }
        public string ReportDesignerHelpUrl { get; set; }
    }
}
