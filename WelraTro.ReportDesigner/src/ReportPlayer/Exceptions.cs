/*
 * Defines three report error types, for execution, rendering and protected-report failures. Each
 * derives from ReportPlayerException, adds no state of its own and only forwards the message and
 * inner exception to the base. Callers can catch ReportPlayerException to handle all three, or
 * catch one type to tell the failures apart.
 */
using System;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;

namespace WelraTro.ReportPlayer
{
    /// <summary>
    /// Represents errors while executing a report.
    /// </summary>
    public class ReportExecutionException : ReportPlayerException
    {
        #region  CONSTRUCTORS  /////////////////////////////////////////
    
        /// <summary>
        /// The parameterless form leaves the message entirely to the base class.
        /// </summary>
        public ReportExecutionException( ) : base( ) { }
    
        public ReportExecutionException( string message ) : base( message ) { }
    
        public ReportExecutionException( string message, Exception innerException ) : base( message, innerException ) { }
        #endregion        
    }
    
    ///<summary>
    ///Represents errors while rendering a report.
    ///</summary>
    public class ReportRenderingException : ReportPlayerException
    {
        #region  CONSTRUCTORS  /////////////////////////////////////////
    
        public ReportRenderingException( ) : base( ) { }
    
        public ReportRenderingException( string message ) : base( message ) { }
    
        public ReportRenderingException( string message, Exception innerException ) : base( message, innerException ) { }

        #endregion
    }
    
    ///<summary>
    ///Represents errors while executing a protected report.
    ///</summary>
    public class ReportProtectedException : ReportPlayerException
    {
        #region  CONSTRUCTORS  /////////////////////////////////////////
    
        public ReportProtectedException( ) : base( ) { }

        /// <summary>
        /// Wraps a cause without giving any text: it passes null as the message, so what Message
        /// returns here depends on ReportPlayerException.
        /// </summary>
        public ReportProtectedException( Exception innerException ) : base( null, innerException ) { }

        public ReportProtectedException( string message ) : base( message ) { }
    
        public ReportProtectedException( string message, Exception innerException ) : base( message, innerException ) { }

        #endregion
    }
}
