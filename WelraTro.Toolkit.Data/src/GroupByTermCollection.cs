using System;

namespace WelraTro.Toolkit.Data
{
	/// <summary>
	/// Collection of GROUP BY terms; the internal constructor starts from another collection's
	/// terms.
	/// </summary>
	[Serializable]
	public class GroupByTermCollection : SQLOMCollection<GroupByTerm>
	{
		public GroupByTermCollection()
		{
		}
	
		/// <summary>
		/// Создает коллекцию на основе существующей.
		/// </summary>
		/// <param name="coll">Исходная коллекция</param>
		internal GroupByTermCollection(GroupByTermCollection coll)
		{
			AddRange(coll);
		}

	}
}
