/*
 * Dictionary mapping one Type to another Type, adding no members.
 */
namespace WelraTro.Toolkit.StringTemplate
{
	using System;
	using System.Collections.Generic;

	internal class TypeExtenderCollection : Dictionary<Type, Type>
	{}
}
