using WelraTro.Framework.Meta;

namespace WelraTro.Framework.Meta
{
	/// <summary>
	/// Specifies how the attribute is stored to the backend data base.
	/// </summary>
	public enum StorageType
	{ 
		/// <summary>
		/// Default value.
		/// </summary>
		None,

		/// <summary>
		/// None is 0 and the remaining members follow in order.
		/// </summary>
		Id, 

		Key, 

		PeriodPivot, 

		Value, 

		Modify, 

		Insert
	}
}
