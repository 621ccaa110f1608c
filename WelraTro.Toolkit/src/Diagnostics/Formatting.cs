/*
 * Turns a TimeSpan, or a Stopwatch's elapsed time, into an English phrase such as "1 hour 5
 * minutes." Days, hours and minutes use singular or plural wording. Seconds appear only below one
 * hour, and milliseconds only below one minute. The phrase ends with a dot, which replaces a final
 * space.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace WelraTro.Toolkit.Diagnostics
{
	public static class Formatting
	{
		public static string ToFormattedString(this Stopwatch stopWatch)
		{
			if (stopWatch == null)
				throw new ArgumentNullException("stopWatch");

			return stopWatch.Elapsed.ToFormattedString();
		}

		public static string ToFormattedString(this TimeSpan time)
		{
			var sb = new StringBuilder();
			if (time.Days == 1)
				sb.Append("1 day ");
			else if (time.Days > 1)
				sb.AppendFormat("{0} days ", time.Days);

			if (time.Hours == 1)
				sb.Append("1 hour ");
			else if (time.Hours > 1)
				sb.AppendFormat("{0} hours ", time.Hours);

			if (time.Minutes == 1)
				sb.Append("1 minute ");
			else if (time.Minutes > 1)
				sb.AppendFormat("{0} minutes ", time.Minutes);

			// Don't need greater accuracy than seconds for time above 1 hour
			if (time.Hours == 0)
			{
				// With minutes present, whole seconds are shown and milliseconds are dropped, so 1
				// minute 5.7 s gives "1 minute 5 seconds."
				if (time.Minutes > 0)
				{
					if (time.Seconds == 1)
						sb.Append("1 second.");
					else if (time.Seconds > 0)
						sb.AppendFormat("{0} seconds.", time.Seconds);
				}
				else
				{
					if (time.Seconds > 0)
					{
						// Under a minute, milliseconds are written as three digits, so 2.05 s
						// gives "2.050 seconds."
						if (time.Milliseconds > 0)
						{
							sb.AppendFormat("{0}.{1:000} seconds.", time.Seconds, time.Milliseconds);
						}
						else
						{
							sb.AppendFormat("{0} seconds.", time.Seconds);
						}
					}
					else
					{
						// Below one second, only values over 10 ms are written as whole
						// milliseconds. Smaller values are written only if nothing precedes them,
						// so 3.4 ms reads "3.4 milliseconds." and zero reads "0.0 milliseconds."
						if (time.Milliseconds > 10)
							sb.AppendFormat("{0} milliseconds.", time.Milliseconds);
						else if (sb.Length == 0)
						{
							sb.AppendFormat(CultureInfo.InvariantCulture, "{0:0.0} milliseconds.", time.TotalMilliseconds);
						}
					}
				}
			}

			// Replace a potential trailing space with a dot.
			if (sb[sb.Length - 1] == ' ')
				sb[sb.Length - 1] = '.';

			return sb.ToString();
		}
	}
}
