/*
 * Persisted job entity holding the job's type, serialized data and metadata, state and status,
 * timestamps, log and error text, and owner, tenant and customer ids.
 */
using System;
using WelraTro.DataAccess;

namespace WelraTro.Jobs
{
    public class Job : IMasterEntity
    {
        public Guid Id { get; set; }
        public string DisplayName { get; set; }
        public int Priority { get; set; }
        public int Status { get; set; }
        public JobState State { get; set; }
        public string JobType { get; set; }
        public string JobData { get; set; }
        public string JobMetaData { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime? FinishedDate { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public string Log { get; set; }
        public string Error { get; set; }
        public Guid OwnerId { get; set; }
        public Guid TenantId { get; set; }
        public Guid CustomerId { get; set; }

        public string ShardingKey { get; set; }

        /// <summary>
        /// A new job gets a fresh id, a UTC creation time, state New, status 0 and an empty rather
        /// than null sharding key; FinishedDate and UpdatedDate stay null.
        /// </summary>
        public Job()
        {
            Id = Guid.NewGuid();
            CreationDate = DateTime.UtcNow;
            State = JobState.New;
            Status = 0;
            ShardingKey = "";
        }
    }
}
