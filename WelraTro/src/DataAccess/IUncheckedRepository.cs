/*
 * Untyped lookup by one or more key values, returning object.
 */
namespace WelraTro.DataAccess
{
	public interface IUncheckedRepository
	{
		object GetById(params object[] keys);
	}
}
