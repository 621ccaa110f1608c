using System;

namespace WelraTro.Toolkit.Data
{
	/// <summary>
	/// SET terms of an UpdateQuery; UpdateQuery.Validate rejects an empty collection.
	/// </summary>
	[Serializable]
	public class UpdateTermCollection : SQLOMCollection<UpdateTerm>
	{
        /// <summary>
		/// Конструктор пустой коллекции
        /// </summary>
		public UpdateTermCollection()
		{
		}

	}
}
