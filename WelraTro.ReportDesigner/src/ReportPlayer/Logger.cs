using System.Diagnostics;

namespace WelraTro.ReportPlayer
{
    /// <summary>
    /// Logging utility of the application.
    /// </summary> 
    public sealed class Logger : WelraTro.Toolkit.Logger
    {
        #region  CONSTRUCTORS  /////////////////////////////////////////
    
        public Logger( )
        {
        }
    
        #endregion
    
        #region  FIELDS  /////////////////////////////////////////////

        /// <summary>Trace switch to enable/disable Reporting trace messages.</summary> 
        public static readonly TraceSwitch ReportingSwitch = new TraceSwitch( "ReportingApp", "Reporting Application logging switch." );

        /// <summary> Logger for the Reporting application </summary> 
        public static readonly WelraTro.Toolkit.Logger ReportingApp = new WelraTro.Toolkit.Logger( ReportingSwitch );
    
        #endregion        
    }
}
