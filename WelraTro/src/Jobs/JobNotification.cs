/*
 * Notification of a change in a job's state and status, carrying the previous and current values;
 * the job id, current status, type, owner and sharding key are marked as notification index
 * fields.
 */
using System;
using WelraTro.Events;

namespace WelraTro.Jobs
{
    public class JobNotification
    {
        [NotificationIndex]
        public Guid JobId { get; set; }

        public JobState? PreviousState { get; set; }
        public int? PreviousStatus { get; set; }
        public JobState CurrentState { get; set; }

        [NotificationIndex]
        public int CurrentStatus { get; set; }

        [NotificationIndex]
        public string JobType { get; set; }

        [NotificationIndex]
        public Guid OwnerId { get; set; }

        [NotificationIndex]
        public string ShardingKey { get; set; }

        /// <summary>
        /// PreviousState starts as New rather than null, and ShardingKey starts as empty.
        /// </summary>
        public JobNotification()
        {
            PreviousState = JobState.New;
            ShardingKey = "";
        }
    }
}
