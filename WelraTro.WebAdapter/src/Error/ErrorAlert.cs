/*
 * Holds a server-reported error: when it happened, a heading, a version string and the error
 * details, which may nest further errors.
 */
using System;

namespace WelraTro.WebAdapter.Error
{
	public class ErrorAlert 
	{
		public ErrorAlert()
		{
		}
	
		public ErrorAlert(DateTime serverTime, string heading, string assemblyVersion, ErrorInfo errorInfo)
		{
			ServerTime = serverTime;
			this.ErrorInfo = errorInfo;
			AssemblyVersion = assemblyVersion;
			Heading = heading;
		}

		/// <summary>
		/// ServerTime left at DateTime.MinValue is read by response validation as a sign the body
		/// was not a real alert.
		/// </summary>
		public DateTime ServerTime { get; set; }
		public string Heading { get; set; }
		public string AssemblyVersion { get; set; }
		public ErrorInfo ErrorInfo { get; set; }
	}
}
