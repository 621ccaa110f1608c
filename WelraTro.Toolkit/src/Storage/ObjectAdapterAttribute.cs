using System;

namespace WelraTro.Toolkit.Storage
{
    /// <summary>
    /// Base class for attributes that describe how an object maps to table storage.
    /// </summary>
    public abstract class ObjectAdapterAttribute : Attribute
    {
        protected ObjectAdapterAttribute(){}
    }

	/// <summary>
	/// This attribute is used to indicate a table relationship in the class definitions.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public class SubTableAttribute : ObjectAdapterAttribute
	{
	}

	/// <summary>
	/// This attribute indicates that a field in the object is also a field in the datatable
	/// and should be handled accordingly.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public class KeyFieldAttribute : ObjectAdapterAttribute
	{
		/// <summary>
		/// -1 means no size was given.
		/// </summary>
		private int m_size = -1;

		public KeyFieldAttribute()
		{
		}

		public KeyFieldAttribute(int size)
		{
			m_size = size;
		}

		public KeyFieldAttribute(bool isPrimaryKey)
		{
			PrimaryKey = isPrimaryKey;
		}

		public KeyFieldAttribute(bool isPrimaryKey, bool isNullable)
		{
			PrimaryKey = isPrimaryKey;
			IsNullable = isNullable;
		}

		public KeyFieldAttribute(bool isPrimaryKey, int size)
		{
			PrimaryKey = isPrimaryKey;
			m_size = size;
		}

		public KeyFieldAttribute(string columnName, bool isPrimaryKey)
		{
			ColumnName = columnName;
			PrimaryKey = isPrimaryKey;
		}

		/// <summary>
		/// The only constructor that sets SortOrder; the others leave its default value.
		/// </summary>
		public KeyFieldAttribute(bool isPrimaryKey, bool isNullable, int size, SortOrder order)
		{
			PrimaryKey = isPrimaryKey;
			IsNullable = isNullable;
			m_size = size;
			SortOrder = order;
		}

		public string ColumnName { get; set; }

		public bool PrimaryKey { get; set; }

		public bool IsNullable { get; set; }

		// ReSharper disable once InconsistentNaming
		public object DefaultValue { get; set; }

		public int Size
		{
			get { return m_size; }
			set { m_size = value; }
		}

		public SortOrder SortOrder { get; set; }
	}

	/// <summary>
	/// Shorthand for a key field with PrimaryKey set to true.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public class PrimaryKeyFieldAttribute : KeyFieldAttribute
	{
		public PrimaryKeyFieldAttribute() : base(true)
		{
		}

		public PrimaryKeyFieldAttribute(int size) : base(true, size)
		{
		}
	}
}
