/*
 * Data types a lookup result column can hold, numbered from one.
 */
using System;

namespace WelraTro.Reporting
{
	public enum LookupResultColumnDataType
	{
		Text = 1,
		Number = 2,
		DateTime = 3
	}
}
