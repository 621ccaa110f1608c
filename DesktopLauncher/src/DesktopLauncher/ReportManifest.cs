/*
 * Property bag with no behaviour for a report's id, name, URL, token, timestamp and run-only flag.
 */
using System.Security.Principal;

namespace DesktopLauncher
{
	public class ReportManifest
	{
		public string ReportId { get; set; }
		public string ReportName { get; set; }
		public string Url { get; set; }
		public string AuthenticationToken { get; set; }
		public long TimeStamp { get; set; }
		public bool RunOnlyMode { get; set; }
	}
}
