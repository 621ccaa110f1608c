using System;

namespace WelraTro.Toolkit.Data
{
	/// <summary>
	/// Collection of ORDER BY terms; the internal constructor is filled from an existing
	/// collection.
	/// </summary>
	[Serializable]
	public class OrderByTermCollection : SQLOMCollection<OrderByTerm>
	{
		/// <summary>
		///  Конструктор пустой коллекции
		/// </summary>
		public OrderByTermCollection()
		{
		}

		/// <summary>
		/// Создает коллекцию на основе существующей.
		/// </summary>
		/// <param name="coll">Исходная коллекция</param>
		internal OrderByTermCollection(OrderByTermCollection coll)
		{
			AddRange(coll);
		}

	}
}
