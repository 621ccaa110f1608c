/*
 * Data holder for the outcome of storing a report job, with a status of Finished, Cancelled or
 * Error, plus a message and details.
 */
using System;

namespace WelraTro.Reporting.Execute
{
    public class StorageStatusResult
    {

        public Guid JobId { get; set; }

        public StorageStatus Status { get; set; }

        public string Message { get; set; }

        public string Details { get; set; }
    }

    public enum StorageStatus
    {

        Finished,
        Cancelled,
        Error
    }
}
