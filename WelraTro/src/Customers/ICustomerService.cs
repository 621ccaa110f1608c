using WelraTro.DataAccess;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace WelraTro.Customers
{
	/// <summary>
	/// This service defines the actions available for customers.
	/// </summary>
	public interface ICustomerService
	{
		/// <summary>
		/// Connection to the customer data store.
		/// </summary>
		string GetConnectionString();

		/// <summary>
		/// Returns a factory, so each call to it can create a new database object.
		/// </summary>
		Func<ISqlDatabase> GetDatabaseFactory();

		/// <summary>
		/// Determines whether a user is linked to a customer.
		/// </summary>
		bool IsUserInCustomer(Guid userId, Guid customerId);

		/// <summary>
		/// Determines whether a user is auditor for a given customer.
		/// </summary>
		bool IsAuditor(Guid customerId, Guid userId);

		/// <summary>
		/// Determines whether a user is AO Employee for a given customer.
		/// </summary>
		bool IsAoEmployee(Guid customerId, Guid userId);

		/// <summary>
		/// Gets the default customerId for a given user.
		/// </summary>
		Guid GetDefaultCustomerIdForUser(Guid userId);

		/// <summary>
		/// Gets the customerUser of a given userId in a specific customer.
		/// </summary>
		CustomerUsers GetCustomerUserByUserId(Guid customerId, Guid userIds);

		/// <summary>
		/// Gets the CustomerUsers by UserIds.
		/// </summary>
		Task<IEnumerable<CustomerUsers>> GetCustomerUsersByUserIds(Guid customerId, IEnumerable<Guid> userIds);

		/// <summary>
		/// Gets all costumer ids linkde wiht a given user id
		/// </summary>
		IEnumerable<Guid> GetCustomerIdsForUser(Guid userId);

		/// <summary>
		/// Gets all customers a user is linked to.
		/// </summary>
		IEnumerable<Customer> GetCustomersForUser(Guid userId);

		/// <summary>
		/// Links a user to a specific customer.
		/// </summary>
		CustomerUsers AddUserToCustomer(Guid customerId, Guid userId, UserLevel userLevel, bool? isAuditor = false, bool? isAoEmployee = false);

		/// <summary>
		/// Links users to a specific customer.
		/// </summary>
		Task<List<CustomerUsers>> AddUsersToCustomer(Guid customerId, IEnumerable<Guid> userIds, UserLevel userLevel, bool? isAuditor = false, bool? isAoEmployee = false, CancellationToken cancellationToken = default);

		/// <summary>
		/// Marks user as auditor for a specific customer.
		/// </summary>
		void MarkUserAsAuditor(Guid userId, Guid customerId, bool isAuditor = false);

		/// <summary>
		/// Marks user as AO employee for a specific customer.
		/// </summary>
		void MarkUserAsAoEmployee(Guid userId, Guid customerId, bool isAoEmployee = false);

		/// <summary>
		/// Marks a customer of one of the user's customers as the favorite one.
		/// </summary>
		void SetCustomerIsFavorite(Guid customerId, Guid userId, bool isFavorite);

		/// <summary>
		/// Unlinks a user from a specific customer.
		/// </summary>
		void RemoveUserFromCustomer(Guid customerId, Guid userId);

		/// <summary>
		/// Removes a user from all customers.
		/// </summary>
		void RemoveUserFromAllCustomers(Guid userId);

		bool CustomerExists(Guid customerId);

		/// <summary>
		/// Two lookups by id exist side by side; use the one matching the callers around it.
		/// </summary>
		Customer GetCustomerById(Guid customerId);
		Customer GetById(Guid customerId);

		Customer GetByName(string name);

		bool IsAoCustomer(Guid customerId);

		bool IsActiveCustomer(Guid customerId);

		IEnumerable<Customer> GetAllCustomers();

		IEnumerable<Guid> GetAllCustomerIds();

		/// <summary>
		/// An account number can match several customers, hence the array.
		/// </summary>
		Customer[] FindByZuoraAccountNumber(Guid zuoraEntityId, string zuoraAccountNumber);

		IEnumerable<Guid> GetUserIdsInCustomer(Guid customerId);

		/// <summary>
		/// Sets give fast membership checks for auditor and AO users.
		/// </summary>
		HashSet<Guid> GetAuditorUserIdsInCustomer(Guid customerId);
		
		HashSet<Guid> GetAoUserIdsInCustomer(Guid customerId);

		/// <summary>
		/// Maps user ids to level names as strings, not to UserLevel values.
		/// </summary>
		IDictionary<Guid, string> GetUserLevelsInCustomer(Guid customerId);

		IEnumerable<Guid> GetUserIdsWithLevelInCustomer(UserLevel userLevel, Guid customerId);
		void CreateCustomer(Customer customer);
		void UpdateCustomer(Customer customer);

		/// <summary>
		/// Unlinks users only; DeleteCustomer removes the customer itself.
		/// </summary>
		void RemoveAllUsersFromCustomer(Guid customerId);
		void DeleteCustomer(Guid customerId);
		/// <summary>
		/// noOfDays selects customers that are due for deletion.
		/// </summary>
		IEnumerable<DeleteCustomerModel> GetToBeDeletedCustomers(int noOfDays);

	}
}
