/*
 * Takes a launch URL carrying a report id, an authentication token and an optional runOnly flag,
 * downloads that report from the server and opens it locally together with a manifest for the
 * Excel add-in. The constructor parses the URL, then adjusts registry settings so the add-in is
 * not left disabled and loads at startup. Open calls DownloadFile, which authenticates with a
 * session authenticator and picks a local path from saved file mappings, asking the user through
 * the first open form when needed. It refuses to overwrite a locked file, then writes the bytes.
 * Open then writes an XML manifest beside the file and starts the file.
 */
using Microsoft.Win32;
using WelraTro.ReportDesigner.Shared;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;
using Toolkit.Web;
using RestSharp;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mime;
using System.Security;
using System.Security.Authentication;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using DesktopLauncher.Exceptions;

namespace DesktopLauncher
{
	internal class ReportLauncher
	{
		private readonly string _authenticationToken;
		/// <summary>
		/// _baseUrl holds only scheme, host and port; _fileUrl keeps path plus query and is
		/// requested relative to it.
		/// </summary>
		private readonly string _fileUrl, _baseUrl, _reportId;
		private readonly string _settingsPath;
		private readonly bool _readOnly;

		public ReportLauncher(string url)
		{
			var uri = new Uri(url);
			var paramCollection = HttpUtility.ParseQueryString(uri.Query);
			_baseUrl = uri.GetLeftPart(UriPartial.Authority);
			_fileUrl = uri.PathAndQuery;
			_settingsPath = Path.Combine(MiscUtils.AppDataPath, "Settings");
			_authenticationToken = paramCollection.Get("authenticationtoken");
			_reportId = paramCollection.Get("id");
			// Accepts both "runOnly=x" and a bare "runOnly"; ParseQueryString stores a bare key
			// under the null key, e.g. "?id=..&runOnly" yields GetValues(null) = ["runOnly"].
			_readOnly = paramCollection.Get("runOnly") != null || Array.IndexOf(paramCollection.GetValues(null) ?? new string[0], "runOnly") >= 0;
			TryEnsuringAddInIsNotDisabled();
			TryEnsuringAddInIsLoadedAtStartup();
		}

		// Workaround to make sure the Add-In doesn't get disabled due to excessive use.
		private static void TryEnsuringAddInIsNotDisabled()
		{
			try
			{
				using (var officeKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office"))
				{
					if (officeKey == null)
					{
						//? Microsoft Office not installed?
						return;
					}

					// Only version-numbered subkeys such as "16.0" are scanned.
					var versionKeyNames = officeKey.GetSubKeyNames().Where(x => Regex.IsMatch(x, @"^\d+\.\d+$"));
					foreach (var versionKeyName in versionKeyNames)
					{
						try
						{
							using (var disabledItemsKey = officeKey.OpenSubKey(versionKeyName + @"\Excel\Resiliency\DisabledItems", true))
							{
								if (disabledItemsKey == null) continue;
								var valueNames = disabledItemsKey.GetValueNames();
								foreach (var valueName in valueNames)
								{
									try
									{
										var bytes = (byte[])disabledItemsKey.GetValue(valueName);
										// DisabledItems values are binary; each is decoded as
										// UTF-16 and matched case-insensitively on the add-in
										// name, and matches are deleted. Errors are swallowed at
										// each level, so one unreadable value or key does not stop
										// the rest.
										if (Encoding.Unicode.GetString(bytes).Contains("welratro.reportdesigner", StringComparison.InvariantCultureIgnoreCase))
										{
											disabledItemsKey.DeleteValue(valueName);
										}
									}
									catch
									{
									}
								}

							}
						}
						catch
						{
						}
					}
				}
			}
			catch
			{
			}
		}

		// Workaround to make sure the native Excel add-in loads at startup.
		private static void TryEnsuringAddInIsLoadedAtStartup()
		{
			try
			{
				using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\Excel\Addins\WelraTro.ReportDesigner", true))
				{
					if (key == null)
					{
						return;
					}

					// A missing value reads as -1, so anything other than 3 is overwritten.
					var loadBehavior = Convert.ToInt32(key.GetValue("LoadBehavior", -1));
					if (loadBehavior == 3) return;	// Already configured for automatic loading at startup
					key.SetValue("LoadBehavior", 3);
				}
			}
			catch
			{
			}
		}

		private string DownloadFile()
		{
			// Requires at least one open form; it owns every message box and dialog raised during
			// the download.
			var mainForm = Application.OpenForms[0];

			var client = new RestClientProxy(_baseUrl)
			{
				Authenticator = new ASPNETSessionAuthenticator("/api/reportdesigner/authenticate/" + _authenticationToken)
			};

			// Create RestSharp request object
			IRestResponse response;
			try
			{
				var request = client.CreateRequest(_fileUrl, null);

				// Execute request
				response = client.Execute(request);
			}
			catch (AuthenticationException)
			{
				// This runs on the background worker: the box is shown on the launcher window's thread.
				mainForm.Invoke(new MethodInvoker(() => MsgBox.ErrorBox(mainForm, WelraTro.Framework.Resources.AuthenticationFailed)));
				// A null path makes Open return without writing a manifest or starting anything.
				return null;
			}

			// Check response
			if (response.StatusCode != HttpStatusCode.OK)
			{
				// The response body goes into Data so whoever catches this can show the server's
				// message.
				throw new Exception(string.Format(WelraTro.Framework.Resources.ServerCommunicationProblem, response.StatusCode.ToString()))
				{
					Data = {["Content"] = response.Content}
				};
			}

			// Get file name from content-disposition header
			var contentDisposition =
				new ContentDisposition(response.Headers.First(i => i.Name.EqualsInvariant("Content-Disposition", true)).Value.ToString());

			// Save content to file
			var fileName = Path.GetFileName(Uri.UnescapeDataString(contentDisposition.FileName));
			// Mappings are reloaded on every download. Removals are saved inside GetLocalFilePath,
			// while a newly chosen path is saved only after the write succeeds.
			var fileMappings = FileMappings.LoadSettings(Path.Combine(_settingsPath, "FileMappings.xml"));

			var filePathChanged = GetLocalFilePath(fileMappings, fileName, out var filePath);

			// Gives a specific FileLockedException instead of a write failure when another process
			// holds the file open.
			if (File.Exists(filePath) && IsFileLocked(filePath)) throw new FileLockedException();

			File.WriteAllBytes(filePath, response.RawBytes);

			if (filePathChanged) FileMappings.SaveSettings(fileMappings);

			return filePath;
		}

		/// <summary>
		/// Returns true only when the user picked a new location. With no mapping it uses the temp
		/// path; with an existing mapped file it reuses that path; a mapped but missing file makes
		/// it ask the user.
		/// </summary>
		private bool GetLocalFilePath(FileMappings fileMappings, string fileName, out string filePath)
		{
			var mainForm = Application.OpenForms[0];

			// Guid.Parse throws if the id parameter is not a GUID.
			var fileMapping = fileMappings.ReportFileMappings[Guid.Parse(_reportId)];
			if (!HasFileMapping(fileMapping))
			{
				filePath = GetDefaultFilePath(fileName);
				return false;
			}

			if (File.Exists(fileMapping.FilePath))
			{
				filePath = fileMapping.FilePath;
				return false;
			}

			// File mapping exists but actual file doesn't.  Ask user what to do next, on the launcher
			// window's thread, as this runs on the background worker; so is the file dialog below.
			var answer = (DialogResult)mainForm.Invoke(new Func<DialogResult>(() => MsgBox.QuestionBox(mainForm, string.Format(WelraTro.Framework.Resources.SelectedLocationDoesNotExist, fileMapping.FilePath), MessageBoxButtons.YesNo)));

			// Declining drops the mapping, saves at once and falls back to the temp path.
			if (answer != DialogResult.Yes)
			{
				filePath = GetDefaultFilePath(fileName);
				fileMappings.ReportFileMappings.Remove(fileMapping);
				FileMappings.SaveSettings(fileMappings);
				return false;
			}

			var extension = Path.GetExtension(fileName);
			// Overwrite prompting is off because the chosen file is replaced by the download
			// regardless.
			var saveDialog = new SaveFileDialog
			{
				DefaultExt = extension,
				Filter = "Report (*" + extension + ")|*" + extension,
				Title = WelraTro.Framework.Resources.SelectALocation,
				AddExtension = true,
				FileName = fileName,
				OverwritePrompt = false
			};

			var directoryName = Path.GetDirectoryName(fileMapping.FilePath);
			// The old folder is preset only if it still exists.
			if (Directory.Exists(directoryName)) saveDialog.InitialDirectory = directoryName;

			// Cancelling the dialog is handled like declining the question.
			if ((DialogResult)mainForm.Invoke(new Func<DialogResult>(() => saveDialog.ShowDialog(mainForm))) != DialogResult.OK)
			{
				filePath = GetDefaultFilePath(fileName);
				fileMappings.ReportFileMappings.Remove(fileMapping);
				FileMappings.SaveSettings(fileMappings);
				return false;
			}

			// The mapping is changed in place; DownloadFile persists it when this returns true.
			fileMapping.FilePath = saveDialog.FileName;
			filePath = fileMapping.FilePath;
			return true;
		}

		private static bool HasFileMapping(ReportFileMapping fileMapping) => !string.IsNullOrWhiteSpace(fileMapping.FilePath);

		private string GetDefaultFilePath(string fileName)
		{
			// E.g. <temp>\SOLRODOR\<id>\Report.xlsx; a folder per report id keeps reports with the
			// same file name apart. CreateDirectory does nothing if the folder exists.
			var folder = Path.Combine(Path.Combine(Path.GetTempPath(), "SOLRODOR"), _reportId);
			var filePath = Path.Combine(folder, fileName);

			Directory.CreateDirectory(folder);
			return filePath;
		}

		private bool IsFileLocked(string filePath)
		{
			FileStream stream = null;
			var file = new FileInfo(filePath);

			if (!file.Exists) return false;

			try
			{
				// Exclusive access fails with IOException while any other handle is open; every
				// IOException here counts as locked, and the probe stream is closed straight away.
				stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
			}
			catch (IOException)
			{
				return true;
			}
			finally
			{
				stream?.Close();
			}

			return false;
		}

		public void Open()
		{
			var filePath = DownloadFile();

			// An empty path means authentication failed and the user has already been told.
			if (string.IsNullOrEmpty(filePath)) return;

			// Create manifest to be used by the Excel add-in
			var manifest = new ReportManifest
			{
				ReportId = _reportId,
				ReportName = Path.GetFileNameWithoutExtension(filePath),
				Url = _baseUrl,
				AuthenticationToken = _authenticationToken,
				TimeStamp = DateTime.UtcNow.Ticks,
				RunOnlyMode = _readOnly
			};

			// The manifest is named after the full file name, e.g. Report.xlsx.manifest in the
			// same folder, and is written before the file is started.
			using (var sw = File.CreateText(Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileName(filePath) + ".manifest")))
			{
				var serializer = new XmlSerializer(typeof(ReportManifest));
				serializer.Serialize(sw, manifest);
			}

			System.Diagnostics.Process.Start(filePath);
		}
	}
}
