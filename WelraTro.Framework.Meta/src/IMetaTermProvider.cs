namespace WelraTro.Framework.Meta
{
	/// <summary>
	/// Interface for display name providers. Provides translated (language specific) names.
	/// </summary>
	public interface IMetaTermProvider
	{
		/// <summary>
		/// Gets the localized display name. Uses the display name set in the application language, if the string is void falls back to the model language then English.
		/// </summary>
		/// <param name="metaObject">Object reference.</param>
		/// <returns>First non-void in display name order of preference: application localized name, model localized name, standard dictionary name.</returns>
		string GetDisplayName(ITermReference metaObject);
	}
}
