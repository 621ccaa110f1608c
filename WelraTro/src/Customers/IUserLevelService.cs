using System;

namespace WelraTro.Customers
{
	/// <summary>
	/// Access level checks per customer; IsSolrodorConsultant is the only check without a customer.
	/// </summary>
	public interface IUserLevelService
	{
		/// <summary>
		/// Determines whether a user has a certain access level.
		/// </summary>
		bool HasBasicUser(Guid customerId, Guid userId);

		/// <summary>
		/// Determines whether a user has a certain access level.
		/// </summary>
		bool HasReportingUser(Guid customerId, Guid userId);

		/// <summary>
		/// Determines whether a user has a certain access level.
		/// </summary>
		bool HasBudgetingUser(Guid customerId, Guid userId);

		/// <summary>
		/// Determines whether a user has a certain access level.
		/// </summary>
		bool HasDesignUser(Guid customerId, Guid userId);

		/// <summary>
		/// Determines whether a user is an SOLRODOR consultant.
		/// </summary>
		bool IsSolrodorConsultant(Guid userId);
	}
}
