using System;

namespace WelraTro.Framework.Meta
{
	/// <summary>
	/// Visibility
	/// </summary>
	[Flags]
	public enum Visibility
	{
		/// <summary>An attribute or dataset is visible (to common users) at all time.</summary>
		Always=1,

		/// <summary>Attribute or dataset is optionally visible to common users.</summary>
		Optional=2,

		/// <summary>Attribute or dataset is never visible to common users.</summary>
		Never=4
	}
}
