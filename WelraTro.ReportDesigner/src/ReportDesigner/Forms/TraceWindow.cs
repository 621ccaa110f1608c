// The trace window that shows the add-in's log output (RQL and SQL) while it runs.
using System;
using System.Diagnostics;
using System.Windows.Forms;
using WelraTro.ReportPlayer;

namespace WelraTro.ReportDesigner.Forms
{
    /// <summary>
    /// A tool window that shows trace output. The constructor registers a nested listener in the
    /// process-wide Trace.Listeners, and Dispose removes it. The listener forwards every Write and
    /// WriteLine to Append. Append drops text while the window is hidden, filters RQL and SQL
    /// messages by settings, and moves the append onto the UI thread when needed.
    /// </summary>
    internal class TraceWindow : Form
    {
        private readonly TextBox _output = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, WordWrap = false };
        private readonly Listener _listener;

        public TraceWindow()
        {
            Text = "Trace";
            Width = 700;
            Height = 400;
            Controls.Add(_output);
            _listener = new Listener(this);
            Trace.Listeners.Add(_listener);
        }

        public void ShowWindow()
        {
            Show();
        }

        public void HideWindow()
        {
            Hide();
        }

        public void Clear()
        {
            _output.Clear();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // A user close only hides the window, so the form and its listener stay alive for the
            // next ShowWindow. Other close reasons, such as shutdown, go ahead.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            // Detaches from the global listener list so trace writes stop reaching this form.
            Trace.Listeners.Remove(_listener);
            base.Dispose(disposing);
        }

        private void Append(string text)
        {
            // Text traced while the window is hidden is lost, not buffered.
            if (!Visible || IsDisposed)
                return;
            // A message containing both words counts as RQL. Example: "SQL: select 1" with
            // TraceShowSql off is dropped, while text with neither word always passes.
            bool rql = text.IndexOf("RQL", StringComparison.OrdinalIgnoreCase) >= 0;
            bool sql = text.IndexOf("SQL", StringComparison.OrdinalIgnoreCase) >= 0;
            if ((rql && !Settings.TraceShowRql) || (sql && !rql && !Settings.TraceShowSql))
                return;
            // Trace writes can come from any thread. BeginInvoke posts the append to the UI thread
            // without blocking the writer.
            if (InvokeRequired)
                BeginInvoke(new Action(() => _output.AppendText(text)));
            else
                _output.AppendText(text);
        }

        private class Listener : TraceListener
        {
            private readonly TraceWindow _window;

            public Listener(TraceWindow window)
            {
                _window = window;
            }

            public override void Write(string message)
            {
                _window.Append(message);
            }

            public override void WriteLine(string message)
            {
                _window.Append(message + Environment.NewLine);
            }
        }
    }
}
