/*
 * Plain data holder for the status of a report job, found by its job id, with a message and
 * details.
 */
using System;

namespace WelraTro.Reporting.Execute
{
    public class ExecuteReportStatusResult
    {

        public Guid JobId { get; set; }

        public string Status { get; set; }

        public string Message { get; set; }

        public string Details { get; set; }
    }
}
