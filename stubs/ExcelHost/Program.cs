// Stand-in for Excel's host process: creates the stand-in Application, loads the add-ins as VSTO and COM would, opens the workbook named on the command line.
using System;
using System.Configuration;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Excel;
using Microsoft.Office.Tools.Ribbon;
using WelraTro.ReportPlayer;

namespace ExcelHost
{
    internal static class Program
    {
        internal const string DesignerProgId = "WelraTro.ReportDesigner";

        [STAThread]
        static void Main(string[] args)
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            var list = args.ToList();
            int at = list.IndexOf("--addin");
            string addInPath = at >= 0 && at + 1 < list.Count ? list[at + 1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DesignerProgId + ".dll");
            if (at >= 0)
                list.RemoveRange(at, Math.Min(2, list.Count - at));
            // As VSTO does, the add-in's folder is probed for its references.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string file = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(addInPath)), new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };

            var app = new Microsoft.Office.Interop.Excel.Application();
            var factory = new ApplicationFactory(app);
            var form = new HostForm(app, factory);
            // Each workbook window's handle is a real (hidden) window of the host, as Excel's are, so that Mono's message boxes can be owned by it.
            Microsoft.Office.Interop.Excel.Application.WindowHandles = () =>
            {
                var window = new System.Windows.Forms.Control { Visible = false };
                form.Controls.Add(window);
                return window.Handle.ToInt32();
            };
            form.Load += (s, e) =>
            {
                AddInRegistry.Register(GalsaTro.ProgId, typeof(GalsaTro));
                var addIn = File.Exists(addInPath) ? LoadAddIn(app, factory, addInPath, form) : null;
                app.AddIns.Add(GalsaTro.ProgId).Installed = true;
                form.AddIn = addIn;
                if (list.Count > 0)
                    form.Open(list[0]);
                else
                    app.Workbooks.Add();
            };
            System.Windows.Forms.Application.Run(form);
        }

        internal static object Call(object target, string method) =>
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(target, null);

        static object LoadAddIn(Microsoft.Office.Interop.Excel.Application app, ApplicationFactory factory, string path, HostForm form)
        {
            try
            {
                var assembly = Assembly.LoadFrom(path);
                // As VSTO does, the add-in's own .config is its configuration (Mono ignores APP_CONFIG_FILE, so it is handed in).
                if (File.Exists(path + ".config"))
                    assembly.GetType("WelraTro.ReportPlayer.Settings")?.GetProperty("Configuration")?.SetValue(null,
                        ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path + ".config" }, ConfigurationUserLevel.None));
                var type = assembly.GetType(DesignerProgId + ".ThisAddIn", true);
                var addIn = Activator.CreateInstance(type, factory, factory);
                Call(addIn, "Initialize");
                Call(addIn, "InitializeDataBindings");
                var ribbons = (IRibbonExtension[])Call(addIn, "CreateRibbonObjects") ?? new IRibbonExtension[0];
                app.COMAddIns.Register(DesignerProgId, Call(addIn, "RequestComAddInAutomationService"));
                Call(addIn, "FinishInitialization");
                foreach (var ribbon in ribbons.OfType<RibbonBase>())
                {
                    form.AddRibbon(ribbon);
                    ribbon.PerformLoad();
                }
                return addIn;
            }
            catch (Exception ex)
            {
                MessageBox.Show(form, "The add-in " + path + " could not be loaded:\n" + (ex is TargetInvocationException ? ex.InnerException : ex), "ExcelHost");
                return null;
            }
        }
    }
}
