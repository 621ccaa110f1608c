/*
 * Starts an executable through the shell with the 'runas' verb to ask for administrator rights, in
 * the current working directory. A Win32Exception from Process.Start, such as a declined elevation
 * prompt, is logged as a warning and reported as false.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

#nullable enable

namespace WelraTro.Toolkit
{
    public static class ProcessUtils
    {
        public static bool RestartElevated(string exePath, string? args)
        {
            // Launch itself as administrator
            var proc = new ProcessStartInfo
            {
                Arguments = args,
                UseShellExecute = true,
                WorkingDirectory = Environment.CurrentDirectory,
                FileName = exePath,
                Verb = "runas"
            };

            try
            {
                Process.Start(proc);
            }
            catch (Win32Exception w32e)
            {
                Logger.Global.LogWarning(w32e);
                return false;
            }

            return true;
        }
    }
}
