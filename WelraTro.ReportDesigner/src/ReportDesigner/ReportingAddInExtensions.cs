namespace WelraTro.ReportDesigner
{
    using WelraTro.ReportPlayer;
    using Logger = WelraTro.ReportPlayer.Logger;
    using WelraTro.Toolkit;
    using WelraTro.Toolkit.Forms;
    using System;
    using System.Diagnostics;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    internal static class ReportingAddInExtensions
    {
        /// <summary>
        /// Invokes an action with all standard Exception handling and GUI taken care of
        /// </summary>
        [DebuggerStepThrough]
        public static void FailSafeMethod(this IReportingAddIn addIn, MethodInvoker invoker)
        {
            FailSafeMethod(addIn, null, invoker);
        }

        /// <summary>
        /// Invokes an action with all standard Exception handling and GUI taken care of
        /// </summary>
        /// <param name="errorMsg">Error message to display when an unhandled exception occurs</param>
        [DebuggerStepThrough]
        public static void FailSafeMethod(this IReportingAddIn addIn, string errorMsg, MethodInvoker invoker)
        {
            FailSafeMethod(addIn.ExcelWindow, errorMsg, invoker);
        }

        /// <summary>
        /// Invokes an action with all standard Exception handling and GUI taken care of
        /// </summary>
        public static void FailSafeMethod(IWin32Window owner, string errorMsg, MethodInvoker invoker)
        {
            Globals.ThisAddIn.SetCursor(Cursors.WaitCursor);

            try
            {
                invoker();
            }
            catch (Exception ex)
            {
                // With no message given, the exception's own message is used for both the log
                // entry and the dialog.
                EventLogger.LogError(errorMsg ?? ex.Message, 1001, ex);
                InfoBox.Show(owner, errorMsg ?? ex.Message, ex);
            }
            finally
            {
                Globals.ThisAddIn.SetCursor(Cursors.Default);
            }
        }

        /// <summary>
        /// Invokes an action with all standard Exception handling and GUI taken care of
        /// </summary>
        [DebuggerStepThrough]
        public static async Task FailSafeMethodAsync(this IReportingAddIn addIn, Func<Task> invoker)
        {
            await FailSafeMethodAsync(addIn, null, invoker);
        }

        /// <summary>
        /// Invokes an action with all standard Exception handling and GUI taken care of
        /// </summary>
        /// <param name="errorMsg">Error message to display when an unhandled exception occurs</param>
        [DebuggerStepThrough]
        public static async Task FailSafeMethodAsync(this IReportingAddIn addIn, string errorMsg, Func<Task> invoker)
        {
            await FailSafeMethodAsync(addIn.ExcelWindow, errorMsg, invoker);
        }

        /// <summary>
        /// Invokes an action with all standard Exception handling and GUI taken care of
        /// </summary>
        public static async Task FailSafeMethodAsync(IWin32Window owner, string errorMsg, Func<Task> invoker)
        {
            Globals.ThisAddIn.SetCursor(Cursors.WaitCursor);

            try
            {
                await invoker();
            }
            catch (Exception ex)
            {
                EventLogger.LogError(errorMsg ?? ex.Message, 1001, ex);
                InfoBox.Show(owner, errorMsg ?? ex.Message, ex);
            }
            finally
            {
                Globals.ThisAddIn.SetCursor(Cursors.Default);
            }
        }

        /// <summary>
        /// Invokes an action with all standard Exception handling and GUI taken care of
        /// </summary>
        public static void FailSafeEvent(this IReportingAddIn addIn, MethodInvoker invoker)
        {
            FailSafeEvent(addIn, null, invoker);
        }

        /// <summary>
        /// Invokes an action with all standard Exception handling and GUI taken care of
        /// </summary>
        public static void FailSafeEvent(this IReportingAddIn addIn, string errorMsg, MethodInvoker invoker)
        {
            FailSafeEvent(addIn.ExcelWindow, errorMsg, invoker);
        }

        /// <summary>
        /// Invokes an action with all standard Exception handling and GUI taken care of
        /// </summary>
        public static void FailSafeEvent(IWin32Window owner, string errorMsg, MethodInvoker invoker)
        {
            // No wait cursor is set here, yet the cursor is still reset to the default in the
            // finally block.
            Globals.ThisAddIn.SetApplicationEnableEvents(false);

            try
            {
                invoker();
            }
            catch (Exception ex)
            {
                EventLogger.LogError(errorMsg ?? ex.Message, 1001, ex);
                InfoBox.Show(owner, errorMsg ?? ex.Message, ex);
            }
            finally
            {
                Globals.ThisAddIn.SetCursor(Cursors.Default);
                // Events are turned back on unconditionally, even if they were already off before
                // this call.
                Globals.ThisAddIn.SetApplicationEnableEvents(true);
            }
        }

        /// <summary>
        /// Invokes an action with all standard Exception handling and GUI taken care of
        /// </summary>
        public static async Task FailSafeEventAsync(this IReportingAddIn addIn, Func<Task> invoker)
        {
            await FailSafeEventAsync(addIn, null, invoker);
        }

        /// <summary>
        /// Invokes an action with all standard Exception handling and GUI taken care of
        /// </summary>
        public static async Task FailSafeEventAsync(this IReportingAddIn addIn, string errorMsg, Func<Task> invoker)
        {
            await FailSafeEventAsync(addIn.ExcelWindow, errorMsg, invoker);
        }

        /// <summary>
        /// Invokes an action with all standard Exception handling and GUI taken care of
        /// </summary>
        public static async Task FailSafeEventAsync(IWin32Window owner, string errorMsg, Func<Task> invoker)
        {
            try
            {
                // If events cannot be switched off, the invoker is never run.
                await SetEnableEvents(false);

                try
                {
                    await invoker();
                }
                catch (Exception ex)
                {
                    EventLogger.LogError(errorMsg ?? ex.Message, 1001, ex);
                    InfoBox.Show(owner, errorMsg ?? ex.Message, ex);
                }
                finally
                {
                    Globals.ThisAddIn.SetCursor(Cursors.Default);
                    await SetEnableEvents(true);
                }
            }
            catch (Exception ex)
            {
                EventLogger.LogError(errorMsg ?? ex.Message, 1001, ex);
                InfoBox.Show(owner, errorMsg ?? ex.Message, ex);
            }
        }

        /// <summary>
        /// Turns the Excel AP EnableEvents On or Off.  Will attempt several times to ensure it is set
        /// correctly - otherwise it will throw an exception.
        /// </summary>
        /// <param name="value">The desired value for Excel's Application.EnableEvents property</param>
        private static async Task SetEnableEvents(bool value)
        {
            int attempts = 0;
            while (attempts < 5)
            {
                try
                {
                    // Reading the value first avoids writing it when it already matches.
                    if (Globals.ThisAddIn.Application.EnableEvents != value)
                        Globals.ThisAddIn.Application.EnableEvents = value;
                    break;
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    Logger.ReportingApp.LogVerbose($"Exception when trying to set Application.EnableEvents to {value}. Exception {ex}");
                    ++attempts;
                    if (attempts == 5)
                        throw;
                }
                // The delay runs only after a failed attempt, because a successful attempt exits
                // the loop through break.
                await Task.Delay(300);
            }
        }
    }
}
