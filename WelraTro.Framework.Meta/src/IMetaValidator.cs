using System.Collections.Generic;
using WelraTro.Toolkit;

namespace WelraTro.Framework.Meta
{
	/// <summary>
	/// Interface that all classes that check validity of meta string references.
	/// </summary>
	public interface IMetaValidator : ILinkChecker
	{
		/// <summary>
		/// Returns the error messages accumulated since the last call to one of the Check* -methods.
		/// </summary>
		string ErrorMessages { get; }

		/// <summary>
		/// The replacer is passed through to formula analysis in every replacer-taking check below.
		/// </summary>
		LinkConditionList AnalyzeAutoCondition(MetaDimension dim, IStringReplacer replacer);

		DimensionAttributeList CheckAllAttributes(MetaModel model, IStringReplacer replace);

		/// <summary>
		/// Checks the entire model.
		/// </summary>
		/// <param name="model">The model to check.</param>
		/// <param name="replacer">CTEs replacen går med dessa</param>
		/// <returns>List of dimensions with faulty auto condition formulas.</returns>
		MetaDimensionList CheckAllAutoConditions(MetaModel model, IStringReplacer replacer);

		/// <summary>
		/// Returns the links that fail checking; an empty list means all passed.
		/// </summary>
		LinkList CheckAllLinks(MetaModel model);

		bool CheckAttribute(DimensionAttribute attr, IStringReplacer replacer);

		bool CheckAutoCondition(MetaDimension dim, IStringReplacer replacer);

		/// <summary>
		/// Checks all new links.
		/// </summary>
		/// <param name="model">MetaModel to check the links against.</param>
		/// <returns>Links with problems.</returns>
		LinkList CheckNewLinks(MetaModel model);

		/// <summary>
		/// Fills the two passed lists with what the rql refers to; they must be created by the
		/// caller.
		/// </summary>
		bool GetReferences(string rql, MetaModel model, DimensionAttributeList referredAttributes, MetaDimensionList referredDimensions);
	}
}
