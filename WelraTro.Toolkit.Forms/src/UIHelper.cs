// WinForms helpers: thread marshalling, fail-safe calls, cursors, fading, culture and Vista theming.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace WelraTro.Toolkit.Forms
{
    public static class UIHelper
    {
        public static Cursor HandCursor
        {
            get { return Cursors.Hand; }
        }

        /// <summary>
        /// On another thread, Invoke blocks until the control's thread has run the method, and its
        /// exceptions reach the caller. On the control's own thread the method simply runs.
        /// </summary>
        public static void SyncInvoke(this Control control, MethodInvoker method)
        {
            if (control.InvokeRequired)
                control.Invoke(method);
            else
                method();
        }

        /// <summary>
        /// The three overloads differ only in what InfoBox.Show receives: the exception alone, the
        /// control as owner, or an owner plus a message. In each, the exception is shown and not
        /// rethrown.
        /// </summary>
        public static void FailSafeMethod(MethodInvoker method)
        {
            try
            {
                method();
            }
            catch (Exception ex)
            {
                InfoBox.Show(ex);
            }
        }

        public static void FailSafeMethod(this Control control, MethodInvoker method)
        {
            try
            {
                method();
            }
            catch (Exception ex)
            {
                InfoBox.Show(control, ex);
            }
        }

        public static void FailSafeMethod(IWin32Window owner, string message, MethodInvoker method)
        {
            try
            {
                method();
            }
            catch (Exception ex)
            {
                InfoBox.Show(owner, message, ex);
            }
        }

        /// <summary>
        /// The task is already running when it is passed in, so only faults it reports through
        /// await are caught. An exception thrown while the caller creates the task happens outside
        /// this method.
        /// </summary>
        public static async Task FailSafeMethodAsync(IWin32Window owner, string message, Task task)
        {
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                InfoBox.Show(owner, message, ex);
            }
        }

        public static bool IsDesignMode(Control control)
        {
            // Design-time usage mode answers first. Otherwise the method walks up the Parent chain
            // and returns true if any control in it has a site in design mode, so a null control
            // gives false.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return true;

            for (Control c = control; c != null; c = c.Parent)
            {
                if (c.Site != null && c.Site.DesignMode)
                    return true;
            }

            return false;
        }

        public static void SetUICulture(string culture)
        {
            // Null or empty keeps the current culture, and an unknown name makes GetCultureInfo
            // throw. Only the calling thread changes.
            if (!string.IsNullOrEmpty(culture))
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(culture);
        }

        public static void FadeIn(Form form)
        {
            // Opacity rises in steps of 0.1 every 20 ms and blocks the calling thread. Refresh
            // repaints each step by hand, and the final assignment sets exactly 1.
            for (double opacity = 0; opacity < 1; opacity += 0.1)
            {
                form.Opacity = opacity;
                form.Refresh();
                Thread.Sleep(20);
            }

            form.Opacity = 1;
        }

        public static void FadeOut(Form form)
        {
            // Fading starts from the current opacity, so a half-visible form fades from 0.5, and
            // it ends at exactly 0.
            for (double opacity = form.Opacity; opacity > 0; opacity -= 0.1)
            {
                form.Opacity = opacity;
                form.Refresh();
                Thread.Sleep(20);
            }

            form.Opacity = 0;
        }

        /// <summary>
        /// Nested WaitCursor calls each push the previous cursor and each DefaultCursor pops one,
        /// so the cursor returns level by level. DefaultCursor on an empty stack sets
        /// Cursors.Default.
        /// </summary>
        public class CursorStack
        {
            private readonly Control m_control;
            private readonly Stack<Cursor> m_cursors = new Stack<Cursor>();

            public CursorStack(Control control)
            {
                m_control = control;
            }

            public bool IsEmpty
            {
                get { return m_cursors.Count == 0; }
            }

            public void WaitCursor()
            {
                m_cursors.Push(m_control.Cursor);
                m_control.Cursor = Cursors.WaitCursor;
            }

            public void DefaultCursor()
            {
                m_control.Cursor = m_cursors.Count > 0 ? m_cursors.Pop() : Cursors.Default;
            }
        }

        /// <summary>
        /// In a using block, the constructor saves Cursor.Current and shows the wait cursor, and
        /// Dispose puts the saved cursor back.
        /// </summary>
        public class HourGlass : IDisposable
        {
            private readonly Cursor m_previous;

            public HourGlass()
            {
                m_previous = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
            }

            public void Dispose()
            {
                Cursor.Current = m_previous;
            }
        }

        public static class Vista
        {
            private const int BCM_SETNOTE = 0x1609;

            public static bool IsVistaOrLater
            {
                get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6; }
            }

            public static void SetVistaTheme(Control control)
            {
                // Reading control.Handle creates the window handle if it does not exist yet.
                if (IsVistaOrLater)
                    SetWindowTheme(control.Handle, "explorer", null);
            }

            public static void ClearVistaTheme(Control control)
            {
                if (IsVistaOrLater)
                    SetWindowTheme(control.Handle, null, null);
            }

            public static void SetNote(Control control, string note)
            {
                // BCM_SETNOTE sets the note text of a command-link button. Null becomes an empty
                // string.
                if (IsVistaOrLater)
                    SendMessage(control.Handle, BCM_SETNOTE, IntPtr.Zero, note ?? string.Empty);
            }

            [DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
            private static extern int SetWindowTheme(IntPtr hWnd, string appName, string idList);

            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, string lParam);
        }
    }
}
