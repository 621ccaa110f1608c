/*
 * Event data carrying the design environment that a change event reports.
 */
namespace WelraTro.ReportDesigner
{
    using System;

    internal class EnvironmentChangedEventArgs : EventArgs
    {
        internal DesignEnvironment Environment { get; set; }
    }
}
