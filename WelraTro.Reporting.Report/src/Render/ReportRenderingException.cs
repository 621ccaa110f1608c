namespace WelraTro.Reporting.Report.Render
{
    using System;

    public class ReportRenderingException : Exception
    {
        public ReportRenderingException() { }

        public ReportRenderingException(string message) : base(message) { }

        public ReportRenderingException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
