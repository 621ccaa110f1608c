/*
 * Runs the desktop report launcher against a real report server on a free loopback port. It checks
 * where a launched report is downloaded, what manifest is written beside it and how stored file
 * mappings change. Each test gets a fresh server holding one report with random bytes, plus its
 * own temp folder. Launch runs the launcher beside an STA thread's message loop so that its
 * dialogs can be answered. Tests edit the shared FileMappings.xml under app data, and Dispose
 * removes the report's entry from it.
 */
extern alias launcher;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using launcher::DesktopLauncher;
using WelraTro.ReportDesigner.Shared;
using WelraTro.ReportServer;
using WelraTro.Toolkit;
using Xunit;

namespace WelraTro.Tests.Launcher
{
    public sealed class ReportLauncherTests : IDisposable
    {
        /// <summary>
        /// This single settings file is read by both the tests and the launcher, so a test edits
        /// only the entry of its own report.
        /// </summary>
        private static readonly string MappingsFile = Path.Combine(MiscUtils.AppDataPath, "Settings", "FileMappings.xml");
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "welratro-launcher-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Random content, so a byte-for-byte match proves the file came from this test's report.
        /// </summary>
        private readonly byte[] m_bytes = Guid.NewGuid().ToByteArray();
        private readonly WelraTro.ReportServer.Server m_server;
        private readonly StoredReport m_report;

        public ReportLauncherTests()
        {
            // Binding to port 0 lets the OS pick a free port, and the listener is stopped so the
            // server can bind that port itself.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            m_server = new WelraTro.ReportServer.Server(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), ((IPEndPoint)port.LocalEndpoint).Port);
            port.Stop();
            m_server.Start();
            m_report = m_server.Store.AddReport("Launch Test.xlsx", m_bytes, Guid.NewGuid());
            Directory.CreateDirectory(m_dir);
        }

        // Runs the launcher as Program does: prefix cut, work off the UI thread while a form is open; answer closes message boxes.
        private Exception Launch(string link, Func<Form, bool> answer = null)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                var main = new Form();
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    // On every tick, each form other than main that the answer callback accepts is
                    // closed on its own thread; with no callback, nothing is closed.
                    foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f != main && answer != null && answer(f)).ToList())
                        form.BeginInvoke(new MethodInvoker(form.Close));
                };
                // Waiting for Shown means the message loop is already pumping before the launcher
                // starts. Closing main afterwards ends Application.Run and lets the thread finish.
                main.Shown += (s, e) => ThreadPool.QueueUserWorkItem(_ =>
                {
                    // The exception is recorded rather than thrown, so the test thread can assert
                    // on it after Join.
                    error = Record.Exception(() => new ReportLauncher(link.Replace("solrodor-launch:report:", "")).Open());
                    main.BeginInvoke(new MethodInvoker(main.Close));
                });
                timer.Start();
                Application.Run(main);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // A 30-second limit keeps a dialog that stays open from hanging the whole run.
            Assert.True(thread.Join(30000), "launcher did not finish");
            return error;
        }

        /// <summary>
        /// Detects a dialog showing a text by scanning the form's non-public instance fields for
        /// that exact string.
        /// </summary>
        private static bool Shows(Form form, string text) =>
            form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Any(f => f.GetValue(form) as string == text);

        [Fact]
        public void OpenDownloadsToMappedFileWritesManifestAndKeepsMapping()
        {
            var target = Path.Combine(m_dir, "Mine.xlsx");
            // The file starts with other content, so the download must overwrite it.
            File.WriteAllText(target, "old");
            var mappings = FileMappings.LoadSettings(MappingsFile);
            mappings.ReportFileMappings[m_report.Id].FilePath = target;
            FileMappings.SaveSettings(mappings);

            // Adding &runOnly to the link is what the manifest's RunOnlyMode reports.
            var error = Launch(m_server.Store.LaunchLink(m_report) + "&runOnly");

            // Process.Start(file) is the last call; Mono refuses it for a file that is not executable.
            Assert.True(error == null || error is Win32Exception, error?.ToString());
            Assert.Equal(m_bytes, File.ReadAllBytes(target));
            ReportManifest manifest;
            using (var reader = File.OpenText(target + ".manifest"))
                manifest = (ReportManifest)new XmlSerializer(typeof(ReportManifest)).Deserialize(reader);
            // The manifest name is the mapped file's name without extension, Mine, not the stored
            // report name, and the URL has no trailing slash.
            Assert.Equal(new[] { m_report.Id.ToString(), "Mine", m_server.BaseUrl.TrimEnd('/'), m_report.Token },
                new[] { manifest.ReportId, manifest.ReportName, manifest.Url, manifest.AuthenticationToken });
            Assert.True(manifest.RunOnlyMode);
            // After launch the mapping still points at the chosen file.
            Assert.Equal(target, FileMappings.LoadSettings(MappingsFile).ReportFileMappings[m_report.Id].FilePath);
        }

        [Fact]
        public void RefusedTokenShowsAuthenticationFailedAndDownloadsNothing()
        {
            // Replacing the escaped token with another value makes the server refuse the link.
            var link = m_server.Store.LaunchLink(m_report).Replace(Uri.EscapeDataString(m_report.Token), "refused");
            var shown = false;

            // The callback returns the accumulated flag, so once the failure text is found that
            // dialog is closed, and so is any form after it.
            var error = Launch(link, form => shown |= Shows(form, WelraTro.Framework.Resources.AuthenticationFailed));

            Assert.Null(error);
            Assert.True(shown);
            // No report folder under the temp path means nothing was downloaded.
            Assert.False(Directory.Exists(Path.Combine(Path.GetTempPath(), "SOLRODOR", m_report.Id.ToString())));
        }

        [Fact]
        public void AMappingToAMissingFileIsAskedAboutOnTheLauncherWindowsThread()
        {
            var mappings = FileMappings.LoadSettings(MappingsFile);
            // A path inside a folder that doesn't exist makes the mapping point at a missing file.
            mappings.ReportFileMappings[m_report.Id].FilePath = Path.Combine(m_dir, "gone", "Mine.xlsx");
            FileMappings.SaveSettings(mappings);
            bool? onWindowThread = null;

            // The question is closed without a Yes: the report goes to the default place and the mapping is dropped.
            var error = Launch(m_server.Store.LaunchLink(m_report), form => (onWindowThread = onWindowThread ?? !form.InvokeRequired) != null);

            Assert.True(error == null || error is Win32Exception, error?.ToString());
            // Only the first dialog's InvokeRequired is recorded. The callback's result is never
            // null, so every dialog is closed without an answer.
            Assert.True(onWindowThread);
            // The default location is a folder named by the report id under the temp path, holding
            // the file under the stored report name.
            Assert.Equal(m_bytes, File.ReadAllBytes(Path.Combine(Path.GetTempPath(), "SOLRODOR", m_report.Id.ToString(), "Launch Test.xlsx")));
            // The mapping entry for the missing file has been removed.
            Assert.False(FileMappings.LoadSettings(MappingsFile).ReportFileMappings.Contains(m_report.Id.ToString()));
        }

        /// <summary>
        /// Removes only this report's mapping and saves only if an entry was there, then deletes
        /// the temp folder.
        /// </summary>
        public void Dispose()
        {
            m_server.Dispose();
            var mappings = FileMappings.LoadSettings(MappingsFile);
            if (mappings.ReportFileMappings.Remove(m_report.Id.ToString()))
                FileMappings.SaveSettings(mappings);
            Directory.Delete(m_dir, true);
        }
    }
}
