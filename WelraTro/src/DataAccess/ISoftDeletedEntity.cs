/*
 * Contract exposing a read-write IsDeleted flag; unlike the other entity contracts here, it does
 * not extend IEntity.
 */
namespace WelraTro.DataAccess
{
	public interface ISoftDeletedEntity
	{
		bool IsDeleted { get; set; }
	}
}
