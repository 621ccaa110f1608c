using System;

namespace WelraTro.Framework.Meta
{
	/// <summary>
	/// Specifies the possible data types.
	/// </summary>
	public enum DataType
	{
		/// <summary>Some sql native .NET object.</summary>
		Object=-1,

		/// <summary>String, unicode, variable length data</summary>
		Text=0,

		/// <summary>Numbers, integers, floats (always typed to use Decimal)</summary>
		Number=1,

		/// <summary>Money, currency amounts (always typed to use Decimal)</summary>
		Money=2,

		/// <summary>"Building blocks of life, time keepers", always typed as System.DateTime</summary>
		DateTime=3,

		/// <summary>BigInt, counters, long integers which can counter overflow problems</summary>
		Long=4,

		/// <summary>Yes/No, True/False -values</summary>
		Boolean=5,

		/// <summary>Dynamic (Variant) data</summary>
		Dynamic=6,

		/// <summary>Hyperlink, most commonly an Access specific feature (aka variation of text type with different UI)</summary>
		HyperLink=7
	}
}
