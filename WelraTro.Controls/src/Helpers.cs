/*
 * Extension and helper methods for reading assembly metadata and for reporting model-version
 * errors to the user.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using WelraTro.Framework;
using WelraTro.ReportDesigner.Shared;
using WelraTro.Reporting;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;

namespace WelraTro.Controls
{
	public static class Helpers
	{
		/// <summary>
		/// Takes the first metadata entry keyed "VersionEpoch" and parses it; a missing key or text
		/// that is not an integer gives 0, for example "7" gives 7 and "x" gives 0.
		/// </summary>
		public static int GetVersionEpoch(this AssemblyInfo info)
		{
			return info.MetaData.Where(i => i.Key == "VersionEpoch")
							    .Select(i => { int.TryParse(i.Value, out int v); return v; })
								.FirstOrDefault();
		}
        /// <summary>
        /// Shows a message box and returns false when the exception is a model error, detected by
        /// its type or by its message naming that type, so other exception types carrying that text
        /// count too; returns true for any other exception.
        /// </summary>
        public static bool CheckModelVersion(IWin32Window owner, Exception ex)
        {
            if (ex is IntegrationModelException
                || ex.Message.Contains("IntegrationModelException"))
            {
                var modEx = ex as IntegrationModelException;
                if (modEx?.RequiredUpdate == IntegrationModelException.RequiredUpdateType.Model
                    || ex.Message.Contains("Update required: Model"))
                {
                    InfoBox.Show(owner, Resources.ModelUpdateRequired, ex.Message);
                }
                else if (modEx?.RequiredUpdate == IntegrationModelException.RequiredUpdateType.Client
                   || ex.Message.Contains("Update required: Client"))
                {
                    string downloadInfo = null;
                    var msg = downloadInfo is null ? null : string.Format(downloadInfo);
                    if (!string.IsNullOrEmpty(msg)) msg = msg + "\r\n\r\n---\r\n" + ex.Message;
                    else msg = ex.Message;
                    InfoBox.Show(owner, string.Format(Resources.AppUpdateRequired, Environment.NewLine), msg);
                }
                else
                {
                    InfoBox.Show(owner, Resources.ModelNotFoundError, ex.Message, MessageBoxIcon.Hand);
                }
                return false;
            }
            return true;
        }
	}
}
