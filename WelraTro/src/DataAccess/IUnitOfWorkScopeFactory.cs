namespace WelraTro.DataAccess
{
	/// <summary>
	/// Creates units of work; JoinExisting reuses the ambient scope when there is one.
	/// </summary>
	public interface IUnitOfWorkScopeFactory
	{
		IUnitOfWorkScope Create(UnitOfWorkScopeOption joiningOption = UnitOfWorkScopeOption.JoinExisting, object tag = null);
		/// <summary>
		/// A read-only scope is meant for queries, not SaveChanges.
		/// </summary>
		IUnitOfWorkScope CreateReadOnly(UnitOfWorkScopeOption joiningOption = UnitOfWorkScopeOption.JoinExisting, object tag = null);

		// Allows you to "suppress" this creator, any unit of work scopes created with .Create() after this will create one instead of joining existing one
		System.IDisposable SuppressAmbientContext();
	}
}
