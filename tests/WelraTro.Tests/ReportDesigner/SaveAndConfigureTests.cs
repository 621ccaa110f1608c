// Add-in tests of saving and uploading a report and of the ribbon's configuration, properties, options and pane toggles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WelraTro.ReportDesigner;
using WelraTro.ReportDesigner.Forms;
using WelraTro.ReportPlayer;
using WelraTro.Controls;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Rql;
using Xunit;

namespace WelraTro.Tests.ReportDesigner
{
    /// <summary>
    /// Shares the AddInHost fixture with the other classes in the AddIn collection, so these UI
    /// tests do not run in parallel.
    /// </summary>
    [Collection("AddIn")]
    public class SaveAndConfigureTests
    {
        readonly AddInHost m_host;

        public SaveAndConfigureTests(AddInHost host)
        {
            m_host = host;
        }

        // Answers the modal dialogs the add-in shows on its UI thread, in order; an answer returns false while its dialog is not ready.
        void Answer(params Func<Form, bool>[] answers)
        {
            // Answers are used strictly in order. A form that was already answered may still be
            // open while it closes, so it is skipped rather than given the next answer.
            var left = new Queue<Func<Form, bool>>(answers);
            var answered = new HashSet<Form>();
            m_host.Run(() =>
            {
                // A Windows Forms timer on the UI thread checks every 100 ms. Run returns once the
                // timer is started, so Answer has to be called before the step that opens the
                // dialog.
                var timer = new Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    // The last open, visible modal form that has not yet been answered.
                    var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !answered.Contains(f));
                    // An answer is removed only when it returns true. A false keeps it for the
                    // next tick.
                    if (form != null && left.Peek()(form))
                    {
                        answered.Add(form);
                        left.Dequeue();
                    }
                    // The timer stops after the last answer. Until then it keeps polling.
                    if (left.Count == 0)
                        timer.Dispose();
                };
                timer.Start();
            });
        }

        /// <summary>
        /// Setting DialogResult closes a modal form. The answer accepts any form.
        /// </summary>
        static Func<Form, bool> Close(DialogResult result) => f =>
        {
            f.DialogResult = result;
            return true;
        };

        /// <summary>
        /// Single throws if the name is missing or found more than once.
        /// </summary>
        static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        [Fact]
        public void SaveEmbedsTheDefinitionAndUploadsItAsDraftOfThePortalReport()
        {
            var app = m_host.OpenReport("Save and upload.xlsx");
            var store = m_host.Server.Store;
            var id = m_host.Run(() => app.CurrentEnvironment.ReportId);
            // Kept so the finally block can put the server's report back for the other tests.
            var original = store.Reports[id];
            try
            {
                Answer(Close(DialogResult.OK));
                var saved = m_host.Run(() =>
                {
                    app.CurrentEnvironment.Definition.Header.Description = "Saved by the test";
                    var wb = app.CurrentEnvironment.Workbook;
                    // Marked unsaved so Save goes through the add-in's save and upload path. The
                    // upload's result message is answered OK.
                    wb.Saved = false;
                    wb.Save();
                    return wb.Saved;
                });

                // Saved being true after Save shows the save completed.
                Assert.True(saved);
                var uploaded = store.Reports[id];
                Assert.NotSame(original, uploaded);
                Assert.Equal("Saved by the test", uploaded.Definition.Header.Description);
                // The uploaded data is the bytes of the workbook file as it lies in the host's
                // folder after the save.
                Assert.Equal(File.ReadAllBytes(Path.Combine(m_host.Dir, "Save and upload.xlsx")), uploaded.Data);
            }
            finally
            {
                store.Reports[id] = original;
            }
        }

        [Fact]
        public void ClosingAChangedReportWithYesSavesUploadsAndCloses()
        {
            var app = m_host.OpenReport("Close with yes.xlsx");
            var store = m_host.Server.Store;
            var id = m_host.Run(() => app.CurrentEnvironment.ReportId);
            var original = store.Reports[id];
            try
            {
                // "Changes not saved": Yes, then the upload's report.
                Answer(Close(DialogResult.Yes), Close(DialogResult.OK));
                var open = m_host.Run(() =>
                {
                    app.CurrentEnvironment.Definition.Header.Description = "Saved on close";
                    var wb = app.CurrentEnvironment.Workbook;
                    wb.Saved = false;
                    // Closing with unsaved changes brings up the prompt answered above.
                    wb.Close();
                    return m_host.App.Workbooks.Cast<Microsoft.Office.Interop.Excel.Workbook>().Contains(wb);
                });

                // The workbook is no longer among Excel's open workbooks.
                Assert.False(open);
                Assert.Equal("Saved on close", store.Reports[id].Definition.Header.Description);
            }
            finally
            {
                store.Reports[id] = original;
            }
        }

        [Fact]
        public void UploadAfterADefinitionOnlyChangeSavesAndUploadsTheChange()
        {
            var app = m_host.OpenReport("Definition change.xlsx");
            var store = m_host.Server.Store;
            var id = m_host.Run(() => app.CurrentEnvironment.ReportId);
            var original = store.Reports[id];
            try
            {
                // A drill-to added as the drill-to pane adds it: the definition changes, no cell does.
                m_host.Run(() =>
                {
                    // Changes only the definition, as the drill-to pane does. No cell changes.
                    app.CurrentEnvironment.ModifyDrillTo(null, new DrillToDefinition("Ledger rows", new AttributeInfoCollection { new AttributeInfo("Account", "Code") }, new ExpressionInfoGroupCollection()));
                    app.CurrentEnvironment.RefreshDrillTos();
                });
                // Upload asks to save the changes first ("Changes not saved"), then reports the upload.
                Answer(Close(DialogResult.Yes), Close(DialogResult.OK));
                m_host.Run(() => Globals.MainRibbon.UploadReport.PerformClick());

                // The upload carries the new drill-to.
                Assert.Equal("Ledger rows", store.Reports[id].Definition.Header.DrillToDefinitions.Cast<DrillToDefinition>().Single().Name);
            }
            finally
            {
                store.Reports[id] = original;
            }
        }

        [Fact]
        public void SaveAsIsRefusedWhileConnected()
        {
            var app = m_host.OpenReport("Save as refused.xlsx");
            Answer(Close(DialogResult.OK));

            // Before-save reports a save-as on the connected report's workbook. The OK answers the
            // message shown for it, and true is the expected result.
            Assert.True(m_host.Run(() => m_host.App.OnBeforeSave(app.CurrentEnvironment.Workbook, true)));
        }

        [Fact]
        public void UploadWithoutManifestImportsTheReportAndOverwritesItOnlyAfterAsking()
        {
            // Only a signed-in window holding a report without manifest imports (one window for all workbooks, as in Excel 2010); here the manifest is taken away.
            var app = m_host.OpenReport("Imported report.xlsx");
            var store = m_host.Server.Store;
            // Stays empty if the test fails before the import. TryRemove then finds nothing to
            // remove.
            var imported = Guid.Empty;
            try
            {
                // Removes the manifest through reflection, so the upload treats the report as one
                // to import.
                m_host.Run(() => typeof(ReportManager).GetProperty("Manifest").SetValue(app.CurrentEnvironment, null));
                Answer(Close(DialogResult.OK));
                m_host.Run(() => Globals.MainRibbon.UploadReport.PerformClick());
                // The first upload creates one report for this file name, with an id other than
                // the open report's.
                var first = store.Reports.Values.Single(r => r.FileName == "Imported report.xlsx");
                imported = first.Id;
                Assert.NotEqual(m_host.Run(() => app.CurrentEnvironment.ReportId), imported);

                // Declining the overwrite leaves the stored report object untouched.
                Answer(Close(DialogResult.No));
                m_host.Run(() => Globals.MainRibbon.UploadReport.PerformClick());
                Assert.Same(first, store.Reports[imported]);

                // Accepting replaces it, and the result message gets OK. There is still only one
                // report with this file name.
                Answer(Close(DialogResult.Yes), Close(DialogResult.OK));
                m_host.Run(() => Globals.MainRibbon.UploadReport.PerformClick());
                Assert.NotSame(first, store.Reports[imported]);
                Assert.Single(store.Reports.Values, r => r.FileName == "Imported report.xlsx");
            }
            finally
            {
                store.Reports.TryRemove(imported, out _);
            }
        }

        [Fact]
        public void ConfigurationDialogMovesTheReportToAnotherCompany()
        {
            var store = m_host.Server.Store;
            // Opens the report under the first company and moves it to the last one.
            var other = store.Companies.Keys.Last();
            var app = m_host.OpenReport("Configure report.xlsx", store.Companies.Keys.First());
            var id = m_host.Run(() => app.CurrentEnvironment.ReportId.ToString());

            Answer(f =>
            {
                var companies = f is SimpleConfigurationDialog ? Find<ComboBox>(f, "m_companies") : null;
                var ok = companies == null ? null : Find<Button>(f, "m_ok");
                // Returns false until the companies list is filled and OK is enabled, so the
                // answer is tried again on a later tick.
                if (ok == null || !ok.Enabled || companies.Items.Count < 2)
                    return false;
                companies.SelectedValue = other;
                ok.PerformClick();
                return true;
            });
            m_host.Run(() => Globals.MainRibbon.Configuration.PerformClick());

            // The move is complete once the environment reports the new company and is connected
            // again.
            Assert.True(m_host.WaitFor(() => app.CurrentEnvironment.ConfigurationInfo?.CompanyId == other && app.CurrentEnvironment.IsConnected));
            // The server keeps the configuration under the report id in text form.
            Assert.Equal(other, store.Configurations[id].CompanyId);
        }

        [Fact]
        public void PropertiesDialogSetsTitleAndScrambledPassword()
        {
            var app = m_host.OpenReport("Properties report.xlsx");
            Answer(f =>
            {
                if (!(f is ReportPropertiesDialog))
                    return false;
                Find<TextBox>(f, "m_name").Text = "Renamed report";
                Find<TextBox>(f, "m_password").Text = "secret";
                Find<Button>(f, "m_ok").PerformClick();
                return true;
            });
            m_host.Run(() => Globals.MainRibbon.Properties.PerformClick());

            m_host.Run(() =>
            {
                var env = app.CurrentEnvironment;
                Assert.Equal("Renamed report", env.Definition.Header.Title);
                // The environment keeps the plain password, while the definition header stores a
                // different value.
                Assert.Equal("secret", env.Password);
                Assert.NotEqual("secret", env.Definition.Header.Password);
                Assert.False(env.Workbook.Saved);
                // The dialog left the workbook unsaved. It is marked saved so closing it later
                // raises no prompt.
                env.Workbook.Saved = true;
            });
        }

        [Fact]
        public void OptionsSliderNamesEachGroupCreationOption()
        {
            m_host.OpenReport("Options report.xlsx");
            var shown = new List<string>();
            Answer(f =>
            {
                if (!(f is DesignerOptionsDialog))
                    return false;
                var slider = Find<TrackBar>(f, "_createGroupOption");
                // Steps the slider from its minimum to its maximum and records the title and
                // details shown at each value.
                for (slider.Value = slider.Minimum; ; slider.Value++)
                {
                    // Calls the dialog's private update method directly, so the labels match the
                    // value before they are read.
                    typeof(DesignerOptionsDialog).GetMethod("UpdateCreateGroupOption", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(f, null);
                    shown.Add(Find<Label>(f, "_createGroupTitle").Text + ": " + Find<Label>(f, "_createGroupDetails").Text);
                    if (slider.Value == slider.Maximum)
                        break;
                }
                // Cancel closes the dialog without keeping options.
                f.DialogResult = DialogResult.Cancel;
                return true;
            });
            m_host.Run(() => Globals.MainRibbon.Options.PerformClick());

            // Three entries, so the slider has three positions.
            Assert.Equal(new[] { "On demand: Groups are created on demand.", "Conditionally: Groups are created conditionally.", "Always: Groups are always created." }, shown);
        }

        [Fact]
        public void RibbonTogglesShowThePanesAndSelectionsAndSwitchAutoParameters()
        {
            var app = m_host.OpenReport("Toggles report.xlsx");
            m_host.Run(() =>
            {
                var ribbon = Globals.MainRibbon;
                var addIn = Globals.GetDesignerAddIn(m_host.App.Hwnd);
                var toggles = new (Microsoft.Office.Tools.Ribbon.RibbonToggleButton Toggle, Func<bool> Shows)[]
                {
                    (ribbon.ToggleDesigner, () => addIn.DesignerTaskPane.Visible),
                    (ribbon.ToggleLayout, () => addIn.LayoutTaskPane.Visible),
                    (ribbon.ToggleParameters, () => addIn.ParametersTaskPane.Visible),
                    (ribbon.ToggleSelections, () => app.CurrentEnvironment.ActiveSheetMapping.SelectionCommentsVisible),
                    (ribbon.ToggleAutoParameter, () => app.DesignerSettings.AutoParameters)
                };
                // Each toggle is clicked twice and must match its pane or setting after both
                // clicks. That checks on and off, and leaves every toggle as it was.
                foreach (var (toggle, shows) in toggles)
                    for (int click = 0; click < 2; click++)
                    {
                        toggle.PerformClick();
                        Assert.Equal(toggle.Checked, shows());
                    }
            });
        }
    }
}
