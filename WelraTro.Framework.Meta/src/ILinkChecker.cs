namespace WelraTro.Framework.Meta
{
	/// <summary>
	/// Base of IMetaValidator, so every validator also checks links.
	/// </summary>
	public interface ILinkChecker
	{
		/// <summary>
		/// Checks that Link points to existing dimensions and attributes. Does NOT check the AutoCondition.
		/// </summary>
		bool CheckLink(Link lnk);

		/// <summary>
		/// Findus all link conditions for a single link.
		/// </summary>
		LinkConditionList AnalyzeLink(Link lnk, bool getConstantConditions=false);
	}
}
