/*
 * Runs the report designer add-in inside a real Excel application against a local server fed with
 * a copy of the test data. It checks that opening a report workbook starts a connected context
 * holding the server's meta info, while a blank workbook gets none. Every call into Excel or the
 * add-in goes through Run so it executes on AddInHost's UI thread, and WaitFor polls there for the
 * add-in's start. xUnit shares one host among all classes in the AddIn collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Tools.Excel;
using WelraTro.ReportDesigner;
using WelraTro.ReportPlayer;
using StandInServer = WelraTro.ReportServer.Server;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace WelraTro.Tests.ReportDesigner
{
    // Loads the add-in once per process (its Globals are set once) on its own UI thread, the way the Excel host does, against the server stand-in.
    public sealed class AddInHost : IDisposable
    {
        public readonly StandInServer Server;
        /// <summary>
        /// Each host gets a fresh folder, named with a hyphen-free GUID, so copied data and opened
        /// reports never clash with earlier runs.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "welratro-addin-" + Guid.NewGuid().ToString("N"));
        public Excel.Application App;
        public ThisAddIn AddIn;
        Control m_ui;

        public AddInHost()
        {
            var data = Path.Combine(Dir, "data");
            foreach (var file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), "*", SearchOption.AllDirectories))
            {
                // IndexOf finds the first separator-data-separator segment, and adding 5 skips the
                // separator and the four letters of data. So C:\bin\data\x\a.txt maps to
                // Dir\data\x\a.txt.
                var target = data + file.Substring(file.IndexOf(Path.DirectorySeparatorChar + "data" + Path.DirectorySeparatorChar) + 5);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            // The port is picked at random from 5300 to 5799.
            Server = new StandInServer(data, 5300 + new Random().Next(500));
            Server.Start();
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                m_ui = new Control();
                // The control's handle must exist before Invoke can marshal to this thread. That
                // is why ready is set only after the control is created, and why the constructor
                // waits for it.
                m_ui.CreateControl();
                ready.Set();
                System.Windows.Forms.Application.Run();
            });
            // STA is needed for Windows Forms and Excel's COM objects; as a background thread it
            // won't keep the test process alive.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.Wait();
            Run(Load);
        }

        void Load()
        {
            var config = new System.Configuration.ExeConfigurationFileMap { ExeConfigFilename = typeof(ThisAddIn).Assembly.Location + ".config" };
            Settings.Configuration = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(config, System.Configuration.ConfigurationUserLevel.None);
            Excel.AddInRegistry.Register(GalsaTro.ProgId, typeof(GalsaTro));
            App = new Excel.Application();
            var factory = new ApplicationFactory(App);
            AddIn = new ThisAddIn(factory, factory);
            // The add-in's start methods are called by reflection in this order. The object
            // returned by RequestComAddInAutomationService is registered with COMAddIns before
            // FinishInitialization runs.
            Call("Initialize");
            Call("InitializeDataBindings");
            Call("CreateRibbonObjects");
            App.COMAddIns.Register("WelraTro.ReportDesigner", Call("RequestComAddInAutomationService"));
            Call("FinishInitialization");
        }

        /// <summary>
        /// Looks the method up among public and non-public instance methods, calls it without
        /// arguments and returns its result.
        /// </summary>
        object Call(string method) => typeof(ThisAddIn).GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(AddIn, null);

        // Opens a copy of the sample report (with its manifest) for the given company as the launcher hands it over, and waits until it is connected.
        internal ReportDesignerApplication OpenReport(string name, string company = null)
        {
            var store = Server.Store;
            var report = store.Reports.Values.First();
            // Tells the server which connection and company this report runs for, defaulting to
            // the store's first company. The workbook and manifest written next carry the report
            // id, server URL and token.
            store.Configurations[report.Id.ToString()] = (store.ConnectionId, company ?? store.Companies.Keys.First());
            var file = Path.Combine(Dir, name);
            File.WriteAllBytes(file, report.Data);
            using (var writer = File.CreateText(file + ".manifest"))
                new System.Xml.Serialization.XmlSerializer(typeof(ReportManifest)).Serialize(writer, new ReportManifest { ReportId = report.Id.ToString(), Url = Server.BaseUrl, AuthenticationToken = report.Token });
            var app = Run(() =>
            {
                App.Workbooks.Open(file).TryGetWindowHandle(out int hwnd);
                return Globals.GetDesignerApp(hwnd);
            });
            // The add-in keeps Excel's events off until a workbook's start is done; a workbook opened before then gets no events.
            Assert.True(WaitFor(() => App.EnableEvents && app.CurrentEnvironment?.Definition != null && app.CurrentEnvironment.IsConnected && app.CurrentEnvironment.ActiveSheetMapping != null),
                Run(() => "Not started; open forms: " + string.Join(", ", System.Windows.Forms.Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + " '" + f.Text + "' " + string.Join(" ", f.Controls.Cast<Control>().Select(c => c.Text))))
                    + "; events " + App.EnableEvents + ", interactive " + App.Interactive + ", environment " + (app.CurrentEnvironment == null ? "none" : app.CurrentEnvironment.IsConnected + " " + (app.CurrentEnvironment.Definition != null))));
            return app;
        }

        /// <summary>
        /// Control.Invoke blocks until the delegate has run on the UI thread and rethrows its
        /// exceptions to the caller, so assertions inside Run fail the test.
        /// </summary>
        public T Run<T>(Func<T> func) => (T)m_ui.Invoke(func);

        public void Run(Action action) => m_ui.Invoke(action);

        public bool WaitFor(Func<bool> condition, int seconds = 60)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            // The condition is checked every 100 ms on the UI thread and once more at the end, so
            // a condition that becomes true at the deadline still counts.
            while (!Run(condition) && DateTime.Now < end)
                Thread.Sleep(100);
            return Run(condition);
        }

        public void Dispose()
        {
            Run(() =>
            {
                // Each workbook is marked saved and closed without saving, iterating a copy of the
                // list because closing changes it. The add-in then gets up to 10 seconds to stop
                // before OnShutdown, the end of the message loop and the server's disposal.
                foreach (var wb in App.Workbooks.Cast<Excel.Workbook>().ToList())
                {
                    wb.Saved = true;
                    wb.Close(false);
                }
            });
            WaitFor(() => !AddIn.IsStarted, 10);
            Run(() => Call("OnShutdown"));
            Run(System.Windows.Forms.Application.ExitThread);
            Server.Dispose();
        }
    }

    [CollectionDefinition("AddIn")]
    public class AddInCollection : ICollectionFixture<AddInHost> { }

    [Collection("AddIn")]
    public class AddInStartTests
    {
        readonly AddInHost m_host;

        public AddInStartTests(AddInHost host)
        {
            m_host = host;
        }

        [Fact]
        public void ReportWorkbookStartsItsContextAndReceivesTheMetaInfo()
        {
            var app = m_host.OpenReport(m_host.Server.Store.Reports.Values.First().FileName);

            m_host.Run(() =>
            {
                Assert.True(m_host.AddIn.IsConnected && m_host.AddIn.IsStarted);
                Assert.Single(app.ExcelContexts);
                Assert.Equal(m_host.Server.Store.Reports.Values.First().Id, app.CurrentEnvironment.ReportId);
                Assert.Equal("Account code", app.CurrentEnvironment.GetMeta().GetModuleInfo(new WelraTro.Reporting.Rql.AttributeInfo("Account", "Code").UniqueName).GetDisplayName());
            });
        }

        [Fact]
        public void WorkbookWithoutReportIdIsLeftAlone()
        {
            var app = m_host.Run(() =>
            {
                m_host.App.Workbooks.Add().TryGetWindowHandle(out int hwnd);
                return Globals.GetDesignerApp(hwnd);
            });
            // The add-in gets a second to react before the test checks that the blank workbook got
            // no context and no environment.
            Thread.Sleep(1000);

            Assert.Empty(m_host.Run(() => app.ExcelContexts));
            Assert.Null(m_host.Run(() => app.CurrentEnvironment));
        }
    }
}
