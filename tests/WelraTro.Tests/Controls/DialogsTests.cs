/*
 * Drives three WinForms dialogs against fakes: a configuration picker that walks a model,
 * connection and company chain, and two progress dialogs tied to background workers. Each test
 * hands Ui.Run the call that shows its dialog and a callback that receives the form. It then
 * asserts on what the dialog returned or what it left in the model or worker state. The
 * Configuration fake answers every lookup at once from fixed lists. Its company list depends only
 * on whether the chosen connection is Test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using WelraTro.Controls;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Threading;
using Xunit;

namespace WelraTro.Tests.Controls
{
    public class DialogsTests
    {
        /// <summary>
        /// The ids are made new on each run, so tests compare against these fields rather than
        /// literal values. Saved counts SaveConfiguration calls, which lets a test check that the
        /// dialog saved exactly once.
        /// </summary>
        private class Configuration : ISimpleConfigurationViewModel
        {
            public static readonly Guid Finance = Guid.NewGuid(), Sales = Guid.NewGuid(), Main = Guid.NewGuid(), Test = Guid.NewGuid();
            public Task<IEnumerable<NameValueItem>> GetIntegrationModelsAsync() => Items(("Finance", Finance), ("Sales", Sales));
            public Task<IEnumerable<NameValueItem>> GetSystemConnectionsAsync(Guid modelId) => Items(("Main", Main), ("Test", Test));
            /// <summary>
            /// Any connection other than Test yields Acme with code 01, and Test yields Test Co
            /// with 02. A test can therefore see whether changing the connection reloaded the
            /// companies.
            /// </summary>
            public Task<IEnumerable<NameValueItem>> GetCompaniesAsync(Guid connectionId) => Items((connectionId == Test ? "Test Co" : "Acme", connectionId == Test ? "02" : "01"));
            public Guid SelectedModel { get; set; }
            public Guid SelectedConnection { get; set; }
            public string SelectedCompany { get; set; }
            /// <summary>
            /// All three picks are needed, and Guid.Empty or a null company counts as not picked.
            /// </summary>
            public bool IsConfigurationComplete => SelectedModel != Guid.Empty && SelectedConnection != Guid.Empty && SelectedCompany != null;
            public int Saved;
            public void SaveConfiguration() => Saved++;
            private static Task<IEnumerable<NameValueItem>> Items(params (string name, object value)[] items) =>
                Task.FromResult(items.Select(i => new NameValueItem(i.name, i.value)));
        }

        [Fact]
        public void ConfigurationPickerSelectsModelConnectionAndCompanyAndSaves()
        {
            var model = new Configuration { SelectedModel = Configuration.Sales };
            var result = DialogResult.None;
            Ui.Run(() => result = new SimpleConfigurationDialog(model).ShowDialog(), form =>
            {
                // With only the model preset, the dialog is expected to default to the first
                // connection (Main) and that connection's first company (01) as it opens.
                Assert.Equal((Configuration.Sales, Configuration.Main, "01"), (model.SelectedModel, model.SelectedConnection, model.SelectedCompany));
                Ui.Find<ComboBox>(form, "m_connections").SelectedIndex = 1;
                // DoEvents lets the connection change reload the company list before it is used.
                // Index 0 then is Test Co, whose value is 02.
                Application.DoEvents();
                Ui.Find<ComboBox>(form, "m_companies").SelectedIndex = 0;
                Ui.Shot(form, "configuration");
                Ui.Click(form, "OK");
            });
            // OK must close with the Test connection and company 02, and must have saved once.
            Assert.Equal((DialogResult.OK, Configuration.Test, "02", 1), (result, model.SelectedConnection, model.SelectedCompany, model.Saved));
        }

        [Fact]
        public void ConfigurationPickerTakesTheFirstCompanyWhenNoneWasSaved()
        {
            // Model and connection are set but no company, so the dialog has to fill the company
            // itself; once all three are set, OK is expected to be enabled.
            var model = new Configuration { SelectedModel = Configuration.Sales, SelectedConnection = Configuration.Main };
            Ui.Run(() => new SimpleConfigurationDialog(model).ShowDialog(), form =>
            {
                Assert.Equal("01", model.SelectedCompany);
                Assert.True(Ui.Find<Button>(form, "m_ok").Enabled);
                form.Close();
            });
        }

        [Fact]
        public void ProgressDialogsFollowTheWorkerAndCloseOrAbort()
        {
            var captions = new List<string>();
            // The work reports progress with a message, then sleeps so the dialog can be seen. The
            // cast of e.Argument expects the dialog to pass itself as the worker argument.
            Ui.Run(() => BackgroundWorkerDialog.Show(null, "Loading", "Report", (s, e) =>
            {
                var worker = (BackgroundWorker)s;
                worker.ReportProgress(50, "Half way");
                Thread.Sleep(1000);
                Ui.Shot(null, "progress");
                captions.Add(((BackgroundWorkerDialog)e.Argument).Caption);
            }, true, 300), form => { });
            // The caption read from inside the work equals the message given to ReportProgress.
            Assert.Equal(new[] { "Half way" }, captions);

            var cancelled = false;
            var completed = new ManualResetEventSlim();
            // Cancellation support is switched on so that the dialog's Abort can cancel this
            // worker.
            var extended = new ExtendedBackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            // The long sleep keeps the worker busy while the form callback reads the label and
            // clicks Abort.
            extended.DoWork += (s, e) => { extended.ReportProgress(30, "Working"); Thread.Sleep(10000); };
            Ui.Run(() =>
            {
                var dialog = new WorkerDialog(extended, true);
                // The handler is attached before Load starts the worker, so the completion cannot
                // be missed.
                extended.RunWorkerCompleted += (s, e) => { cancelled = e.Cancelled; completed.Set(); };
                // Starting on Load means the dialog already exists when the first progress report
                // arrives.
                dialog.Load += (s, e) => extended.RunWorkerAsync();
                dialog.ShowDialog();
                // The completion is posted to this thread and may arrive after the dialog has closed: it is awaited while posts still reach here.
                for (int i = 0; i < 150 && !completed.IsSet; i++) { Application.DoEvents(); Thread.Sleep(100); }
            }, form =>
            {
                // Progress reaches the label through the message loop, so the label is polled with
                // DoEvents for up to about 3 seconds (30 × 100 ms) before the assert.
                for (int i = 0; i < 30 && Ui.Find<Label>(form, "lblDescription").Text != "Working"; i++) { Application.DoEvents(); Thread.Sleep(100); }
                Assert.Equal("Working", Ui.Find<Label>(form, "lblDescription").Text);
                Ui.Shot(form, "worker");
                Ui.Click(form, "Abort");
            });
            // Completion must have been seen and reported as cancelled after Abort.
            Assert.True(completed.IsSet && cancelled);
        }
    }
}
