/*
 * Disposable unit-of-work scope that saves pending changes synchronously or asynchronously, with
 * or without a cancellation token. It can refresh a given set of entities in its parent scope, and
 * it reports whether it is nested and which scope is its parent. It carries an arbitrary Tag
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace WelraTro.DataAccess
{
	public interface IUnitOfWorkScope : IDisposable
	{
		int SaveChanges();
		Task<int> SaveChangesAsync();
		Task<int> SaveChangesAsync(CancellationToken cancelToken);

		void RefreshEntitiesInParentScope(IEnumerable entities);
		Task RefreshEntitiesInParentScopeAsync(IEnumerable entities);

		object Tag { get; set; }

		bool IsNested { get; }
		IUnitOfWorkScope ParentScope { get; }
	}
}
