/*
 * Carries two flags with a report state change: whether the report is active and whether it is in
 * run mode.
 */
using System;

namespace WelraTro.ReportDesigner.Forms
{
    public class ReportStateChangedEventArgs : EventArgs
    {
        public bool IsActive { get; set; }
		public bool IsRunMode { get; set; }

        /// <summary>
        /// Constructs the new event args.
        /// </summary>
        internal ReportStateChangedEventArgs(bool active,bool runMode)
        {
            IsActive = active;
            IsRunMode = runMode;
        }
    }
}
