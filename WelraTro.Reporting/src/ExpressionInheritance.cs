namespace WelraTro.Reporting
{
	/// <summary>
	/// Enum to indicate how a list of expressions are inherited.
	/// </summary>
	public enum ExpressionInheritance
	{
        /// <summary>
        /// Keep the existing expressions and ignore new expressions.
        /// </summary>
        KeepExisting,
        
        /// <summary>
        /// Overwrite the existing expression with the new expressions.
        /// </summary>
        Overwrite,

        /// <summary>
        /// Add new expressions to existing expressions.
        /// </summary>
        Add,

        /// <summary>
        /// Extend the existing expression with new expressions.
        /// </summary>
        Extend
	}
}
