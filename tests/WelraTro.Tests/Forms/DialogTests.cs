/*
 * Opens toolkit dialogs on a fresh STA thread and answers them from a WinForms timer on that same
 * thread. While show() is blocked in the dialog's loop, the timer finds the newest modal form
 * owned by the thread and runs the test's step against it. The test waits up to 20 seconds for the
 * thread to end, so a dialog left open fails the test rather than hanging it.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using WelraTro.Toolkit.Forms;
using Xunit;

namespace WelraTro.Tests.Forms
{
    public class DialogTests
    {
        private static T RunDialog<T>(Func<T> show, Action<Form> act)
        {
            T result = default(T);
            var thread = new Thread(() =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 300 };
                timer.Tick += (s, e) =>
                {
                    var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && !f.InvokeRequired);
                    if (form == null) return;
                    // The timer stops before the step so the step runs once, even while the form
                    // is still open.
                    timer.Stop();
                    act(form);
                };
                timer.Start();
                result = show();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(20000), "dialog did not close");
            return result;
        }

        private static Control Find(Control parent, string name)
        {
            return parent.Controls.Find(name, true).Single();
        }

        [Theory]
        [InlineData(true, "typed")]
        [InlineData(false, null)]
        public void InputDialogReturnsTextOnOkAndNullOnCancel(bool accept, string expected)
        {
            var value = RunDialog(() => InputDialog.Show("Title", "Caption", "default"), form =>
            {
                // Text is typed in both cases. Cancel still yields null, so the typed text is
                // ignored then.
                Find(form, "m_input").Text = "typed";
                ((Button)(accept ? form.AcceptButton : form.CancelButton)).PerformClick();
            });
            Assert.Equal(expected, value);
        }

        [Fact]
        public void InfoBoxDetailsToggleRestoresHeightAndOkCloses()
        {
            int collapsed = 0, expanded = 0, again = 0;
            var result = RunDialog(() => InfoBox.Show("Failed", "stack trace", MessageBoxIcon.Error), form =>
            {
                var details = (Button)Find(form, "m_details");
                // Height is read before, between and after two clicks of details. The first click
                // must enlarge the form and the second must restore its height.
                collapsed = form.Height;
                details.PerformClick();
                expanded = form.Height;
                details.PerformClick();
                again = form.Height;
                ((Button)form.AcceptButton).PerformClick();
            });
            Assert.Equal(DialogResult.OK, result);
            Assert.True(expanded > collapsed);
            Assert.Equal(collapsed, again);
        }
    }
}
