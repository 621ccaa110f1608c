/*
 * Finds a process's parent through Windows performance counters. Parent first maps the pid to its
 * counter instance name, then reads that instance's 'Creating Process ID' and looks the parent up
 * by that id. ProcessKiller kills a process by id when it is disposed or finalized.
 */
using System;
using System.Diagnostics;

#nullable enable

namespace WelraTro.Toolkit
{
    public static class ProcessExtensions
    {
        private static string? FindIndexedProcessName(int pid)
        {
            var processName = Process.GetProcessById(pid).ProcessName;
            var processesByName = Process.GetProcessesByName(processName);

            string? processIndexdName = null;

            for (var index = 0; index < processesByName.Length; index++)
            {
                // Instance 0 uses the bare name; for example, the third process named svc is
                // counter instance svc#2.
                processIndexdName = index == 0 ? processName : processName + "#" + index;
                var processId = new PerformanceCounter("Process", "ID Process", processIndexdName);
                if ((int)processId.NextValue() == pid)
                {
                    return processIndexdName;
                }
            }

            // When no instance matches the pid, the last name tried is returned, or null if no
            // process has that name.
            return processIndexdName;
        }

        private static Process FindPidFromIndexedProcessName(string indexedProcessName)
        {
            var parentId = new PerformanceCounter("Process", "Creating Process ID", indexedProcessName);
            return Process.GetProcessById((int)parentId.NextValue());
        }

        public static Process Parent(this Process process)
        {
            return FindPidFromIndexedProcessName(FindIndexedProcessName(process.Id)!);
        }
    }

    public class ProcessKiller : IDisposable
    {
        private Process? _process;

        public ProcessKiller(int processId)
        {
            ProcessId = processId;
        }

        ~ProcessKiller()
        {
            Dispose();
        }

        public int ProcessId { get; private set; }

        /// <summary>
        /// Reading Process looks the process up once and caches it; ProcessId 0 marks a killer that
        /// has already been disposed.
        /// </summary>
        public bool IsAlive => ProcessId != 0 && !Process.HasExited;

        public Process Process => _process ?? (_process = Process.GetProcessById(ProcessId));

        #region IDispose

        /// <summary>
        /// Kills the process, logging an error if that fails.
        /// </summary>
        public void Dispose()
        {
            if (ProcessId != 0)
            {
                try
                {
                    Logger.Global.LogWarning("Killing process with id " + ProcessId);
                    Process?.Kill();
                }
                catch (ArgumentException) { /* Process was already stopped... no error. */ }
                catch (InvalidOperationException) { /* Process was already stopped... no error. */ }
                catch (Exception ex)
                {
                    Logger.Global.LogError("Could not kill process with id " + ProcessId, ex);
                }
                // Zeroed even when the kill failed, so repeated Dispose calls do nothing.
                ProcessId = 0;
            }
            GC.SuppressFinalize(this);
        }

        #endregion

    }
}
