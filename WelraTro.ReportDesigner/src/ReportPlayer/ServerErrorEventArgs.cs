namespace WelraTro.ReportPlayer
{
    using System;

    /// <summary>
    /// This class provides information during server errors.
    /// </summary>
    public class ServerErrorEventArgs : EventArgs
    {
        //use for private object properties
        #region Private client member fields

        private Exception m_exception;
        /// <summary>
        /// Application message, which may differ from the exception's own message.
        /// </summary>
        private string m_msg;

        #endregion

        /// <summary>
        /// Gets the error object that is passed to the event handler.
        /// </summary>
        public Exception Error
        {
            get
            {
                return m_exception;
            }
        }

        /// <summary>
        /// Gets the message describing aplication specific error
        /// </summary>
        public string Message
        {
            get { return m_msg; }
        }

        /// <summary>
        /// Create new instance of ServerErrorEventArgs
        /// </summary>
        /// <param name="ex">Exception this event concerns</param>
        public ServerErrorEventArgs(Exception ex)
            : this(ex, ex.Message)
        { }

        /// <summary>
        /// Create new instance of ServerErrorEventArgs
        /// </summary>
        /// <param name="ex">Exception this event concerns</param>
        /// <param name="msg">Message describing aplication specific error</param>
        public ServerErrorEventArgs(Exception ex, string msg)
        {
            m_exception = ex;
            m_msg = msg;
        }
    }
}
