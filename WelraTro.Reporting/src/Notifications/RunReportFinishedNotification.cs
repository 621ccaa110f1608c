/*
 * Message carrying who ran which report, and in which tenant, customer, company and system
 * connection, once the run has finished.
 */
using System;

namespace WelraTro.Reporting.Notifications
{
    public class RunReportFinishedNotification
    {
        public Guid UserId { get; set; }

        public Guid ReportId { get; set; }

        public Guid TenantId { get; set; }

        public string Company { get; set; }

        public string SystemConnectionName { get; set; }
    
        public Guid CustomerId { get; set; }
    }
}
