namespace WelraTro.Reporting.Rql
{
	using WelraTro.Toolkit;
	using System.ComponentModel.DataAnnotations;
	using System.Diagnostics.CodeAnalysis;
	using System.Xml.Serialization;

	#region Enumerations

	/// <summary>
	/// Operator of Rql expression.
	/// </summary>
	public enum RqlOperator
	{
		/// <summary>
		/// No operator chosen; its display term is blank, so nothing is shown for it.
		/// </summary>
		[DisplayTerm("")]
		None = 0,

		/// <summary>
		/// The "=" symbol (case sensitive). Used to compare single values.
		/// </summary>
		[DisplayTerm("=")]
		Equal = 0x01,

		/// <summary>
		/// Unlike the operators above, In is not one used to compare single values.
		/// </summary>
		[DisplayTerm("In")]
		In = 0x02,

		/// <summary>
		/// The "&lt;&gt;" symbol (case sensitive). Used to compare single values.
		/// </summary>
		[DisplayTerm("<>")]
		NotEqual = 0x3,

		/// <summary>
		/// The "&lt;" symbol (case sensitive). Used to compare single values.
		/// </summary>
		[DisplayTerm("<")]
		LessThan = 0x4,

		/// <summary>
		/// The "&gt;" symbol (case sensitive). Used to compare single values.
		/// </summary>
		[DisplayTerm(">")]
		GreaterThan = 0x5,

		/// <summary>
		/// The "&lt;=" symbol (case sensitive). Used to compare single values.
		/// </summary>
		[DisplayTerm("<=")]
		LessThanOrEqual = 0x6,

		/// <summary>
		/// The "&gt;=" symbol (case sensitive). Used to compare single values.
		/// </summary>
		[DisplayTerm(">=")]
		GreaterThanOrEqual = 0x7,

		/// <summary>
		/// The "begins with" phrase (case insensitive). Used for text matching.
		/// </summary>
		[DisplayTerm("Begins with")]
		BeginsWith = 0x8,

		/// <summary>
		/// The "ends with" phrase (case insensitive). Used for text matching.
		/// </summary>
		[DisplayTerm("Ends with")]
		EndsWith = 0x9,

		/// <summary>
		/// The "contains" phrase (case insensitive). Used for text matching.
		/// </summary>
		[DisplayTerm("Contains")]
		Contains = 0xA,

		/// <summary>
		/// Value is 0xB, one past Contains; values are stored and compared as numbers, so existing
		/// members must keep their values.
		/// </summary>
		[DisplayTerm("Like")]
		Like = 0xA + 0x1,

		[DisplayTerm("Not contains")]
		NotContains = 0xC,

		[DisplayTerm("Not begins with")]
		NotBeginsWith = 0xD,
    }

	/// <summary>
	/// Parenthesis inside or outside a Rql expression.
	/// </summary>
	public enum RqlParenthesis
	{
		/// <summary>Expression has no parenthesis.</summary>
		None,

		/// <summary>Expression has left parenthesis.</summary>
		Left,

		/// <summary>Expression has right parenthesis.</summary>
		Right,

		/// <summary>Expression has left and right parenthesis.</summary>
		Both
    }


	/// <summary>
	/// Sorting direction.
	/// </summary>
	public enum RqlSorting
	{
		/// <summary>Sorting direction is not known.</summary>
		None,
		
		/// <summary>Sorting is an ascending (A to Z) order.</summary>
		Ascending,

		/// <summary>Sorting is an descending (Z to A) order.</summary>
		Descending
	}

	#endregion
}
