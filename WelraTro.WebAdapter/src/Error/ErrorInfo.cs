/*
 * Describes one exception level (type, message, stack trace) and links to the inner exception's
 * details, forming a chain.
 */
namespace WelraTro.WebAdapter.Error
{
	public class ErrorInfo
	{
		public ErrorInfo()
		{
		}
	
		public ErrorInfo(string exceptionType, string message, string stackTrace, ErrorInfo innerErrorInfo)
		{
			ExceptionType = exceptionType;
			Message = message;
			StackTrace = stackTrace;
			InnerErrorInfo = innerErrorInfo;
		}

		public string ExceptionType { get; set; }
		public string Message { get; set; }
		public string StackTrace { get; set; }
		/// <summary>
		/// Null ends the chain; WebResponseException.BuildInnerError walks it recursively,
		/// outermost level first.
		/// </summary>
		public ErrorInfo InnerErrorInfo { get; set; }

	}
}
