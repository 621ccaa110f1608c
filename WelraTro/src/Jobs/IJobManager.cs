using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelraTro.Jobs
{
	/// <summary>
	/// Stores jobs and their state changes.
	/// </summary>
	public interface IJobManager
	{
		IEnumerable<Job> GetJobsMeta(Guid ownerId, string jobType);
		/// <summary>
		/// Returns at most count jobs of the listed types.
		/// </summary>
		IEnumerable<Job> GetRecentJobs(Guid ownerId, int count, string[] jobTypes);
		IEnumerable<Job> GetProcessingJobs(string jobType);

		Job GetJobById(Guid id, bool includeJobData);
		JobState GetJobStateById(Guid id, Guid userId);

		void CreateJob(Job job);
		void CreateJobs(IEnumerable<Job> jobs);

		/// <summary>
		/// The update applies only when the stored state and status still match the given current
		/// values; false means another writer changed them first.
		/// </summary>
		Task<bool> UpdateJobAsync(Job job, JobState currentState, int currentStatus, string info = null);

		Task DeleteJobByIdAsync(Guid id);

		Task CancelJobByIdAsync(Guid id, Guid userId);

		/// <summary>
		/// Moves a job to a new state by compare-and-set on currentState and currentStatus; false
		/// means they no longer matched.
		/// </summary>
		Task<bool> ChangeJobStateAsync(Guid id, JobState state, int status, JobState currentState, int currentStatus, string info = null);

		// Delete all Jobs within the requested customer, NO QUESTIONS ASKED
		void DeleteJobsInCustomer(Guid customerId);

		// Delete all Jobs within the requested Tenant, NO QUESTIONS ASKED
		void DeleteJobsInTenant(Guid tenantId);

		/// <summary>
		/// Returns the number of jobs removed that are older than olderThanDays.
		/// </summary>
		int DeleteOldJobs(int olderThanDays);
	}
}
