/*
 * Requests a job's row details, optionally capped by nullable MaxRows.
 */
using System;

namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
    public class StoreResultRowDetailsRequest
    {
        public Guid JobId { get; set; }
        public int? MaxRows { get; set; }
    }
}
