using WelraTro.Framework.Meta;

namespace WelraTro.Framework.Meta
{
	/// <summary>
	/// Types of visible dimensions displayed in the UI.
	/// </summary>
	public enum DimensionType
	{
		/// <summary>
		/// Account type groups financial transactions.
		/// </summary>
		AccountDimension = 1,

		/// <summary>
		/// Period dimensions are time interval based "account types".
		/// </summary>
		PeriodDimension = 2,

		/// <summary>
		/// Base types groups other account types, period types and any other non flyweight dimension objects, such as <c>Kpi</c>'s.
		/// </summary>
		BaseDimension = 3,

		/// <summary>
		/// Free dimensions groups flyweight members.
		/// </summary>
		FreeDimension = 4,

		/// <summary>
		/// Factsets are groups of rows that always have their dimensions fully qualified, groups facts.
		/// </summary>
		Factset = 5,

		/// <summary>
		/// Tree dimensions are similar to typical hierarchies stored in relational databases.
		/// </summary>
		TreeDimension = 6,

		/// <summary>
		/// Parent child dimensions are similar to trees.
		/// </summary>
		ParentChildDimension = 7,

		/// <summary>
		/// Values 1 to 7 are concrete dimension kinds and 9 marks a template. 0 is undefined, so a
		/// default-initialized field holds an unnamed value.
		/// </summary>
		DimensionTemplate = 9
	}
}
