namespace WelraTro.Framework.Meta
{
	/// <summary>
	/// Logical operator.
	/// </summary>
	public enum LogicalOperator
	{
        And,

		/// <summary>
		/// And is 0, the default.
		/// </summary>
		Or
	}
}
