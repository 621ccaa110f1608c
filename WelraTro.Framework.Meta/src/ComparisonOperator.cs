namespace WelraTro.Framework.Meta
{
	/// <summary>
	/// Operator that to compare an attribute to some constant value.
	/// </summary>
	public enum ComparisonOperator
	{
        /// <summary>
        /// Values are 0 to 5 in declaration order.
        /// </summary>
        Equal,

		NotEqual,

		Greater,

		GreaterEqual,

		Less,

		LessEqual
	}
}
