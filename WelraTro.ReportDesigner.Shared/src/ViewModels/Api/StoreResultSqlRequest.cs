/*
 * Requests a job's SQL, with an optional nullable length cap.
 */
using System;

namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
    public class StoreResultSqlRequest
    {
        public Guid JobId { get; set; }
        public int? MaxResponseLength { get; set; }
    }
}
