/*
 * Communication exception that records the HTTP status and, optionally, a server ErrorAlert; when
 * that alert has details, ToString prints the server's error chain instead of the usual exception
 * text.
 */
using System;
using System.Net;
using System.Text;
using System.Runtime.Serialization;
using WelraTro.WebAdapter.Error;
using WelraTro.ReportDesigner.Shared.Services;

namespace WelraTro.WebAdapter
{
	[Serializable]
	public class WebResponseException : ServerCommunicationException
	{
		public WebResponseException()
		{
		}

		public WebResponseException(string message, HttpStatusCode statusCode)
			: base(message)
		{
			this.StatusCode = statusCode;
		}

		public WebResponseException(string message, HttpStatusCode statusCode, ErrorAlert serverFault)
			: base(message)
		{
			this.StatusCode = statusCode;
			this.ErrorAlert = serverFault;
		}

		public WebResponseException(string message, HttpStatusCode statusCode, Exception inner)
			: base(message, inner)
		{
			this.StatusCode = statusCode;
		}

		protected WebResponseException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public HttpStatusCode StatusCode { get; protected set; }
		/// <summary>
		/// Private, so callers reach it only through ToString and ErrorInfoMessage.
		/// </summary>
		private ErrorAlert ErrorAlert { get; set; }

		public override string ToString()
		{
			// No alert, or one without details, as with the two-argument constructor, gives the
			// standard exception text.
			if (ErrorAlert == null || ErrorAlert.ErrorInfo == null)
				return base.ToString();

			var sb = new StringBuilder();
			this.BuildInnerError(sb, ErrorAlert.ErrorInfo);

			return sb.ToString();
		}

		public string ErrorInfoMessage
		{
			// Yields null when either the alert or its details are absent.
			get { return ErrorAlert?.ErrorInfo?.Message; }
		}

		/// <summary>
		/// Each level appends type, message, a blank line, stack trace and a blank line, then
		/// recurses into the inner details.
		/// </summary>
		private void BuildInnerError(StringBuilder builder, ErrorInfo ei )
		{
			builder.AppendLine(ei.ExceptionType);
			builder.AppendLine(ei.Message);
			builder.AppendLine();
			builder.AppendLine(ei.StackTrace);
			builder.AppendLine();

			if (ei.InnerErrorInfo != null)
				BuildInnerError(builder, ei.InnerErrorInfo);
		}

	}
}
