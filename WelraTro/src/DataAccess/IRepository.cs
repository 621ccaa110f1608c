/*
 * Defines data-access repositories. The non-generic IRepository works on plain objects and untyped
 * IQueryable, and IRepository<T> adds typed create, read, update and delete. Reads return
 * IQueryable, so callers can compose filters before the query runs. The three Cross*Read methods
 * take explicit sets of customer, tenant or context ids and default noTracking to true.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.DataAccess
{
	public interface IRepository
	{
		string GetStorageName();

		void Create(Object entity);
		IQueryable Read();
		IQueryable Read(bool noTracking);
		void Update(Object entity);
		void Delete(Object entity);
	}


	/// <summary>
	/// Adds T-typed overloads, and its Read methods returning IQueryable&lt;T&gt; hide the untyped
	/// Read methods of IRepository.
	/// </summary>
	public interface IRepository<T> : IRepository where T : class
	{
		void Create(T entity);
		IQueryable<T> Read();
		IQueryable<T> Read(bool noTracking);
		IQueryable<T> CrossCustomerRead(IEnumerable<Guid> customerIds, bool noTracking = true);
		IQueryable<T> CrossTenantRead(IEnumerable<Guid> tenantIds, bool noTracking = true);
		IQueryable<T> CrossOrgItemRead(IEnumerable<Guid> contextIds, bool noTracking = true);
		void Update(T entity);
		/// <summary>
		/// Overload naming the properties to update as lambda expressions; the params array may be
		/// empty.
		/// </summary>
		void Update(T entity, params Expression<Func<T, object>>[] properties);
		void Delete(T entity);
		/// <summary>
		/// Deletes by predicate and returns an int; raiseEvents defaults to true, useTableLock to
		/// false and batchSize to 4000.
		/// </summary>
		int BatchDelete(Expression<Func<T, bool>> predicate, bool raiseEvents = true, bool useTableLock = false, int batchSize = 4000);
		void Delete(Expression<Func<T, bool>> predicate);
		/// <summary>
		/// Despite its name, it takes any match expression rather than a key value.
		/// </summary>
		T GetById(Expression<Func<T, bool>> matchFunc);
		Task<T> GetByIdAsync(Expression<Func<T, bool>> matchFunc, CancellationToken cancellationToken);
		bool Exists(Expression<Func<T, bool>> predicate);
		Task<bool> ExistsAsync(Expression<Func<T, bool>> predicate);
	}
}
