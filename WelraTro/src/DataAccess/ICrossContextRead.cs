/*
 * Contract for reading T as a queryable, with switches to skip change tracking and repository
 * filters.
 */
using System.Linq;

namespace WelraTro.DataAccess
{
	public interface ICrossContextRead<T> where T : class
	{
		IQueryable<T> Read(bool noTracking, bool ignoreRepositoryFilters);
	}
}
