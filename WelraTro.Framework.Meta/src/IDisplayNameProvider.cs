namespace WelraTro.Framework.Meta
{
	/// <summary>
	/// Provides display names for dimension attributes.
	/// </summary>
	public interface IDisplayNameProvider
	{
		/// <summary>
		/// Gets the display name of an attribute of a dimension.
		/// </summary>
		/// <param name="dimension">Dimension name.</param>
		/// <param name="attribute">Attribute name.</param>
		/// <returns>Display name.</returns>
		string GetDisplayName(string dimension, string attribute);
	}
}
