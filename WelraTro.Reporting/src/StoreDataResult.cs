using System;
using WelraTro.Toolkit.Data;
using System.ComponentModel;

namespace WelraTro.Reporting
{
	/// <summary>
	/// Information object returned from a store data operation.
	/// Contains information about the number of rows affected along with a store data log that includes 
	/// relevant information about the store data operation.
	/// </summary>
	public class StoreDataResult
	{
		public int UpdateCount { get; set; }
		public int InsertCount { get; set; }
		public int AmbiguousCount { get; set; }
		public int DeleteCount { get; set; }
		public bool Success { get; set; }

		/// <summary>
		/// DefaultValue only informs serializers and designers; it does not set the property, whose
		/// value still starts as the enum's zero.
		/// </summary>
		[DefaultValue(StoreResultLevel.Ok)]
		public StoreResultLevel ResultLevel { get; set; }
		public string Message { get; set; }
		public string Sql { get; set; }
		public LiteDataTable Log { get; set; }
	}

	/// <summary>
	/// Reduced result holding only counts, outcome and message, plus the id of the job that did the
	/// store.
	/// </summary>
	public class StoreDataResultSlim
	{
		public int UpdateCount { get; set; }
		public int InsertCount { get; set; }
		public int AmbiguousCount { get; set; }
		public int DeleteCount { get; set; }
		public bool Success { get; set; }
		public string Message { get; set; }

		public Guid JobId { get; set; }
	}
}
