/*
 * Handles a launch URL from the command line: a BackgroundWorkerDialog runs LaunchReport on its
 * worker while showing a message, and LaunchReport strips the report prefix and passes the rest to
 * ReportLauncher. Errors are shown in an InfoBox through Invoke on the first open form, the
 * dialog.
 */
using DesktopLauncher.Exceptions;
using WelraTro.Controls;
using WelraTro.Toolkit.Forms;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DesktopLauncher
{
	internal static class Program
	{
		/// <summary>
		///     The main entry point for the application.
		/// </summary>
		[STAThread]
		private static void Main(string[] args)
		{
			// At least one argument is required; with none this throws before any form appears.
			var url = args[0];
			var backgroundWorker = new BackgroundWorker();
			backgroundWorker.DoWork += (sender, doWorkArgs) =>
			{
				try
				{
					LaunchReport(url);
				}
				catch (Exception ex)
				{
					var mainForm = Application.OpenForms[0];

					mainForm.Invoke(new MethodInvoker(() =>
					{
						// When the exception's Data holds a "Content" entry, that text is shown
						// instead of the full exception text.
						InfoBox.Show(mainForm, ex.Message, ex.Data.Contains("Content") ? ex.Data["Content"].ToString() : ex.ToString(), MessageBoxIcon.Error);
					}));
				}
			};
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new BackgroundWorkerDialog("Opening report...", backgroundWorker));
		}

		private static void LaunchReport(string url)
		{
			// URLs without the report prefix return quietly, and the dialog then closes.
			if (!url.ToLower().StartsWith("solrodor-launch:report:")) return;

			url = url.Replace("solrodor-launch:report:", "");

			try
			{
				var launcher = new ReportLauncher(url);
				launcher.Open();
			}
			catch (FileLockedException)
			{
				var mainForm = Application.OpenForms[0];

				mainForm.Invoke(new MethodInvoker(() =>
				{
					InfoBox.Show(mainForm, "Unable to save Report.\nPlease make sure the Report is not already open in Excel.", "The file is locked.");
				}));
			}
		}
	}
}
