namespace WelraTro.Reporting
{
	/// <summary>
	/// Defines how node references are made.
	/// </summary>
	public enum NodeReferenceType
	{
		/// <summary>
		/// The node is not referenced.
		/// </summary>
		None,

		/// <summary>
		/// The node is referenced by children Expressions
		/// </summary>
		Expressions,

		/// <summary>
		/// The node is referenced by children Trees
		/// </summary>
		Trees
	}

}
