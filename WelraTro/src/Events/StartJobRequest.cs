using WelraTro.Toolkit;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace WelraTro.Events
{
    /// <summary>
    /// Settings for one job worker; the delegates are invoked per job identifier.
    /// </summary>
    public class StartJobRequest
    {
        // Used to set an identifier for this specific worker, which can be used in logging and metric outputs
        public string ServiceName { get; set; }
        // Set the status filter used to consume job queue item, i.e. filter only those jobs that have a specific job processing status
        public int JobStatusFilter { get; set; }
        // Filter any Job for a specific CustomerId. Used in testing to avoid hitting other consumers (i.e. Service Bus test dependencies)
        public string FilterExpression { get; set; }
        // Listen for messages on the JobNotifications queue only when a Customer Id is in this filter
        // This is used to trigger a new job after receiving a message that new work is in the queue
        // We use this to re-trigger job processing in the Job to resume the work without waiting for the 'JobPollingDelay' timer to expire
        public string PingListenerFilter { get; set; }
        // Set the number of jobs that can be run concurrently. Made this configurable once we realised that Azure Insights 
        // could choke with too many connections at once (clustered / redundant workers)
        public int MaxConcurrentJobs { get; set; }

        /// <summary>
        /// Delegate for the action to be taken when running a job
        /// </summary>
        public OnRunJobDelegate OnRunJob { get; set; }

        /// <summary>
        /// Delegate for the action to be taken when adding the job to the dead letter queue
        /// </summary>
        public OnDeadLetterDelegate OnDeadLetter { get; set; }

        /// <summary>
        /// Delegate for the action to be taken when a job is cancelled
        /// </summary>
        public OnCancelJobDelegate OnCancelJob { get; set; }

        /// <summary>
        /// The logger to be used if pulling a job results in an error
        /// </summary>
        public ILogger Logger { get; set; }

        /// <summary>
        /// The token passed to OnRunJob lets a running job observe cancellation.
        /// </summary>
        public delegate Task OnRunJobDelegate(Guid jobId, CancellationToken cancellationToken);
        public delegate Task OnDeadLetterDelegate(Guid jobId);
        public delegate Task OnCancelJobDelegate(Guid jobId);
    }
}
