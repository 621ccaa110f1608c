/*
 * Carries the storage entries to write, together with the connection id and company they are
 * written to.
 */
using System;

using WelraTro.Reporting.Report.Instance;
using WelraTro.Reporting.Execute;

namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
    public class StoreDataRequest
    {
        public Guid ConnectionId { get; set; }
        public string Company { get; set; }
        public StorageEntries StorageEntries { get; set; }
    }
}
