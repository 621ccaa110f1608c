namespace WelraTro.ReportPlayer
{
    using System;
	
    /// <summary>
    /// Exception raised by the report player.
    /// </summary>
    public class ReportPlayerException : Exception
    {
        /// <summary>
        /// Creates new instance of ReportPlayerException
        /// </summary>
        public ReportPlayerException()
            : base()
        { }

        /// <summary>
        /// Creates new instance of ReportPlayerException
        /// </summary>
        /// <param name="message">Exception message, message explaining the circumstances of 
        /// this particular ReportPlayerException.</param>
        public ReportPlayerException(string message)
            : base(message)
        { }

        /// <summary>
        /// Creates new instance of ReportPlayerException
        /// </summary>
        /// <param name="message">Exception message, message explaining the circumstances of 
        /// this particular ReportPlayerException.</param>
        /// <param name="innerException">Inner exception</param>
        public ReportPlayerException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
