/*
 * Untyped list of parsed template pieces, adding no members of its own.
 */
namespace WelraTro.Toolkit.StringTemplate
{
	using System.Collections.Generic;

	internal class TemplatePieceCollection : List<object>
	{
	}
}
