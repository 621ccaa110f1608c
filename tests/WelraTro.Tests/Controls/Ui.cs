using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace WelraTro.Tests.Controls
{
    // Runs WinForms code on an STA thread; dialogs opened meanwhile are handled by the given steps in turn.
    internal static class Ui
    {
        // All UI runs on one STA thread; Mono's WindowsFormsSynchronizationContext posts to one process-wide control, pointed at it while a test runs.
        private static readonly SemaphoreSlim Gate = new SemaphoreSlim(1);
        private static Control s_thread;
        private static Exception s_error;
        private static object s_run;
        private static readonly System.Reflection.FieldInfo PostTarget = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);

        private static Control UiThread()
        {
            if (s_thread != null) return s_thread;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                s_thread = new Control();
                s_thread.CreateControl();
                Application.ThreadException += (s, e) => s_error = s_error ?? e.Exception;
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            return s_thread;
        }

        public static void Run(Action body, params Action<Form>[] dialogs)
        {
            Gate.Wait();
            object previousTarget = null;
            try
            {
                previousTarget = PostTarget?.GetValue(null);
                PostTarget?.SetValue(null, UiThread());
                s_error = null;
                var done = new ManualResetEventSlim();
                var run = s_run = new object();
                UiThread().BeginInvoke((Action)(() =>
                {
                    int next = 0;
                    // Only dialogs this run opens on the UI thread are its own: not those of another thread or of a run that hung.
                    var before = Application.OpenForms.Cast<Form>().ToList();
                    var seen = new System.Collections.Generic.Dictionary<Form, DateTime>();
                    var timer = new System.Windows.Forms.Timer { Interval = 200 };
                    timer.Tick += (s, e) =>
                    {
                        if (run != s_run) return;
                        var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && !f.InvokeRequired && !before.Contains(f));
                        if (form == null) return;
                        if (!seen.ContainsKey(form)) seen[form] = DateTime.Now.AddMilliseconds(500);
                        if (seen[form] > DateTime.Now) return;
                        seen[form] = DateTime.MaxValue;
                        Action<Form> step = next < dialogs.Length ? dialogs[next++] : f => throw new InvalidOperationException("unexpected dialog: " + string.Join("|", All(f).Select(c => c.Text)));
                        form.BeginInvoke((Action)(() => { try { step(form); } catch (Exception ex) { s_error = s_error ?? ex; form.Close(); } }));
                    };
                    timer.Start();
                    try { body(); } catch (Exception ex) { s_error = s_error ?? ex; }
                    timer.Dispose();
                    done.Set();
                }));
                Assert.True(done.Wait(60000), "ui did not finish: " + string.Join(" / ", Application.OpenForms.Cast<Form>().Select(f => f.Text)));
                if (s_error != null) throw new Exception("ui failed", s_error);
            }
            finally
            {
                // Released first: without a display the post target can't be read or set, and the next test must still run.
                Gate.Release();
                PostTarget?.SetValue(null, previousTarget);
            }
        }

        public static Form Host(Control control, int width, int height)
        {
            var form = new Form { ClientSize = new System.Drawing.Size(width, height) };
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            form.Show();
            Application.DoEvents();
            return form;
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).First();
        }

        public static void Click(Form form, string text)
        {
            var button = All(form).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == text);
            if (button == null) throw new InvalidOperationException($"{form.GetType().Name} '{form.Text}' has no button {text}: " + string.Join("|", All(form).Select(c => c.Text)));
            button.PerformClick();
        }

        // Answers a message box or a file dialog (typing the path) by clicking the named button.
        public static Action<Form> Answer(string button, string path = null)
        {
            return form =>
            {
                if (path != null) All(form).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                Click(form, button);
            };
        }

        public static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (var d in All(c)) yield return d;
            }
        }

        // Saves a screenshot of the form (or, from another thread, of the screen) when WT_SHOTS names a folder.
        public static void Shot(Form form, string name)
        {
            var dir = Environment.GetEnvironmentVariable("WT_SHOTS");
            if (dir == null) return;
            for (int i = 0; form != null && i < 20; i++) { Application.DoEvents(); Thread.Sleep(50); }
            var crop = form == null ? "" : $"-crop {form.Width}x{form.Height}+{form.Left}+{form.Top}";
            Process.Start("import", $"-window root {crop} {dir}/{name}.png").WaitForExit();
        }
    }
}
