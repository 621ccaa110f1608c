/*
 * The start and end of an interval, both as period ids and as dates.
 */
using System;

namespace WelraTro.Reporting.Period
{
	public interface IStartEnd
	{
		string Start { get; }

		string End { get; }

		DateTime StartDate { get; }

		DateTime EndDate { get; }
	}
}
