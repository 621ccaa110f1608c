using System;

namespace WelraTro.Toolkit.Data
{
	/// <summary>
	/// Collection of WhereClause objects, each built with its own WhereClauseRelationship.
	/// </summary>
	[Serializable]
	public class WhereClauseCollection : SQLOMCollection<WhereClause>
	{
		/// <summary>
		/// Создает пустую коллекцию WHERE-условий
		/// </summary>
		public WhereClauseCollection()
		{
		}
		
	}
}
