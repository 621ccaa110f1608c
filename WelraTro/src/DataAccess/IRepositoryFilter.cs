/*
 * Generic filter that narrows an IQueryable<T>, flagged as mandatory or not.
 */
using System.Linq;

namespace WelraTro.DataAccess
{
	public interface IRepositoryFilter<T> : IRepositoryFilter
	{
		bool IsMandatory { get; }
		IQueryable<T> Filter(IQueryable<T> query);
	}
}
