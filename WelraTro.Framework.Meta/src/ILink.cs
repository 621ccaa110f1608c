namespace WelraTro.Framework.Meta
{
	/// <summary>
	/// Interface for links ie dimensions and group datasets.
	/// </summary>
	public interface ILink 
	{
		/// <summary>
		/// Target.
		/// </summary>
		MetaDimension ToDimension { get; }

		/// <summary>
		/// Source.
		/// </summary>
		MetaDimension FromDimension { get; }
	}
}
