namespace WelraTro.WebAdapter
{
	/// <summary>
	/// Used when a Get or Put controller action can only return an opaque successful OK result, such as no content.
	/// </summary>
	public class OKResult
	{
		/// <summary>
		/// Placeholder result type; its parameterless constructor satisfies the new() constraint on
		/// result type parameters.
		/// </summary>
		public OKResult()
		{
		}
	}
}
