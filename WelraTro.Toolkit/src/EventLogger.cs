using System;
using System.Diagnostics;

namespace WelraTro.Toolkit
{
    /// <summary>
    /// A generic .NET assembly logger that logs values to the Windows Event Log.
    /// <para>Note: This uses the Application event source and requires admin privileges to register.</para>
    /// </summary>
    public static class EventLogger
    {
        /// <summary>
        /// Gets the name of the source that this logger writes to.
        /// </summary>
        public static string EventSource { get; set; } = AssemblyUtils.AssemblyCompany;

        #region Log methods

        /// <summary>
        /// The built-in log name. It serves as the log new sources are created in and as the
        /// fallback source when registration fails.
        /// </summary>
        private const string ApplicationSource = "Application";
        /// <summary>
        /// Empty means not yet resolved. Once set, the source is fixed for the process, so later
        /// changes to EventSource have no effect.
        /// </summary>
        static string _eventSource = String.Empty;

        private static string ActualSource
        {
            get
            {
                // The empty check happens outside the lock, so two threads can both try to resolve
                // the source. Either result is then written to the field.
                if (_eventSource == string.Empty)
                {
                    // The lock is taken on the current string instance, and that object changes
                    // once the field is assigned.
                    lock (_eventSource)
                    {
                        try
                        {
                            _eventSource = EventSource;
                            if (!EventLog.SourceExists(_eventSource))
                            {
                                // Creating a source needs admin rights. Without them the catch
                                // falls back to the Application source.
                                EventLog.CreateEventSource(_eventSource, ApplicationSource);
                            }
                        }
                        catch
                        {
                            _eventSource = ApplicationSource;
                        }
                    }
                }
                return _eventSource;
            }
        }

        private static T RunFailsafe<T>(Func<T> action)
        {
            // Any failure, including a write denied by the event log, is swallowed and gives
            // default(T), which is null for these string results.
            try { return action(); }
            catch { }
            return default(T);
        }

        /// <summary>
        /// Writes a message to the Windows Application Event Log with error level.
        /// <para>Note: This method can fail silently.</para>
        /// </summary>
        /// <param name="message">The error message to write to log.</param>
        /// <param name="eventId">The event ID to log.</param>
        /// <param name="ex">The exception to log.</param>
        public static string LogError(string message, int eventId = 1, Exception ex = null)
        {
            return RunFailsafe(() =>
            {
                // The exception text is placed after a blank line, below the message.
                var actualMessage = message + (ex != null ? Environment.NewLine + Environment.NewLine + ex : string.Empty);
                EventLog.WriteEntry(ActualSource, actualMessage, EventLogEntryType.Error, eventId);
                return actualMessage;
            });
        }

        /// <summary>
        /// Writes a message to the Windows Application Event Log with warning level.
        /// <para>Note: This method can fail silently.</para>
        /// </summary>
        /// <param name="message">The error message to write to log.</param>
        /// <param name="eventId">The event ID to log.</param>
        public static string LogWarning(string message, int eventId = 1)
        {
            return RunFailsafe(() =>
            {
                EventLog.WriteEntry(ActualSource, message, EventLogEntryType.Warning, eventId);
                return message;
            });
        }

        /// <summary>
        /// Writes a message to the Windows Application Event Log with information level.
        /// <para>Note: This method can fail silently.</para>
        /// </summary>
        /// <param name="message">The error message to write to log.</param>
        /// <param name="eventId">The event ID to log.</param>
        public static string LogInfo(string message, int eventId = 1)
        {
            return RunFailsafe(() =>
            {
                EventLog.WriteEntry(ActualSource, message, EventLogEntryType.Information, eventId);
                return message;
            });
        }

        #endregion
    }
}
