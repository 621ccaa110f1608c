/*
 * Message that identifies a job and its owner; the sharding key and job type are marked as
 * notification index fields.
 */
using System;
using WelraTro.Events;

namespace WelraTro.Jobs
{
    public class JobMessage
    {
        public Guid JobId { get; set; }
        public Guid OwnerId { get; set; }

        [NotificationIndex]
        public string ShardingKey { get; set; }

        [NotificationIndex]
        public string JobType { get; set; }
    }
}
