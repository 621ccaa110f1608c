using System;

namespace WelraTro.Toolkit.Data
{
	/// <summary>
	/// Collection of WHERE terms; the internal constructor starts from all terms of another
	/// collection.
	/// </summary>
	[Serializable]
	public class WhereTermCollection: SQLOMCollection<WhereTerm>
	{

		/// <summary>
		/// Создает пустую коллекцию WHERE-термов
		/// </summary>
		public WhereTermCollection()
		{
		}
		/// <summary>
		/// Создает коллекцию на основе существующей. 
		/// </summary>
		/// <param name="coll">Исходная коллекция</param>
		internal WhereTermCollection(WhereTermCollection coll)
		{
			AddRange(coll);
		}
	}
}
