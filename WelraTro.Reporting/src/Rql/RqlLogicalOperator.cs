/*
 * Flags enum in which the combined values join Not with And or Or, e.g. And (2) | Not (1) = AndNot
 * (3).
 */
using System;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Linq;

namespace WelraTro.Reporting.Rql
{
	[Flags]
	public enum RqlLogicalOperator
	{
		[DisplayTerm("")]
		None = 0,
		Not = 1,
		And = 2,
		Or = 4,
		[DisplayTerm("And Not")]
		AndNot = 3,
		[DisplayTerm("Or Not")]
		OrNot = 5
    }
}
