namespace WelraTro.Framework.Meta
{
	/// <summary>
	/// Text reference to a term table.
	/// </summary>
	public interface ITermReference
	{
		/// <summary>
		/// Key that MetaBasePairList sorts and pairs objects by.
		/// </summary>
		string TermRef { get; }

		string Name { get; }

		/// <summary>
		/// Gets the untranslated display name set using the <c>termName</c> -attribute.
		/// </summary>
		string DefaultDisplayName { get; }
	}
}
