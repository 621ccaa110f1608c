namespace WelraTro.Framework.Meta
{
	/// <summary>
	/// Dimension type.
	/// </summary>
	public enum DimensionAttributeType
	{
		/// <summary>Primary key of this table.</summary>
		PrimaryKey = 1,

		/// <summary>Column references to some other tables primary key.</summary>
		ForeignKey = 2,

		/// <summary>Attribute is a dimensional member, a group.</summary>
		Group = 3,

		/// <summary>Dimensions attribute is direct measurement.</summary>
		Measure = 4,

		/// <summary>
		/// Templates use 9, the same number DimensionType uses for its template.
		/// </summary>
		AttributeTemplate = 9
	}
}
