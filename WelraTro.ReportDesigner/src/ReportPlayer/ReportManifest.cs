/*
 * Plain data holder with settable properties for a report's identity, address, token, timestamp
 * and run-only flag.
 */
namespace WelraTro.ReportPlayer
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
