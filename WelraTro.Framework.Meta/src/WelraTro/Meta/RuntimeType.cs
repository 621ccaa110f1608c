namespace WelraTro.Meta
{
	/// <summary>
	/// Attribute types
	/// </summary>
	public enum RuntimeType
	{
		/// <summary>
		/// Int is 0, the default.
		/// </summary>
		Int,

		Long,

		Float,

		Double,

		Decimal,

		Boolean,

		DateTime,

		Short,

		String
	}
}
