/*
 * Describes the current integration, connection and company selection together with their display
 * names.
 */
using System;

namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
    public class GetConfigurationInfoResult
    {
        /// <summary>
        /// True only when an integration name, a non-empty connection id and a company id are all
        /// present; the display names are not checked.
        /// </summary>
        public bool IsConfigured => !string.IsNullOrEmpty(this.IntegrationName) && this.ConnectionId != Guid.Empty && !string.IsNullOrEmpty(this.CompanyId);
        public string IntegrationName { get; set; }
        public Guid ConnectionId { get; set; }
        public string ConnectionName { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
    }
}
