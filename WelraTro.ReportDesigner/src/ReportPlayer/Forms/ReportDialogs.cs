// The save-report, budget-confirmation and storage-result dialogs the add-in shows.
using System.Drawing;
using System.Windows.Forms;
using WelraTro.Framework;
using WelraTro.Reporting;

namespace WelraTro.ReportPlayer.Forms
{
    /// <summary>
    /// Small fixed-size modal dialogs built on MessageDialog, which shows a message label above a
    /// bottom row of buttons. Subclasses fill that row through AddButton. SaveReportDialog and
    /// ConfirmBudgetChangesDialog offer Cancel, No and Yes, and the latter shadows ShowDialog to
    /// return a ConfirmBudgetChangesResult. StorageResultDialog formats a store result into a
    /// single OK message.
    /// </summary>
    public enum ConfirmBudgetChangesResult
    {
        Save,
        Discard,
        Cancel
    }

    public class MessageDialog : Form
    {
        /// <summary>
        /// Buttons flow right to left, so the first one added sits at the right edge: Cancel, then
        /// No, then Yes leftmost.
        /// </summary>
        private readonly FlowLayoutPanel _buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 40 };

        protected MessageDialog(string caption, string message)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 150);
            Controls.Add(new Label { Text = message, Dock = DockStyle.Fill, Padding = new Padding(12) });
            Controls.Add(_buttons);
        }

        protected void AddButton(string text, DialogResult result)
        {
            var button = new Button { Text = text, DialogResult = result, AutoSize = true };
            _buttons.Controls.Add(button);
            // Cancel becomes the Esc button. The first other button becomes the Enter button, and
            // a later Yes takes that role over, so Enter means Yes in both Yes/No dialogs.
            if (result == DialogResult.Cancel)
                CancelButton = button;
            else if (AcceptButton == null || result == DialogResult.Yes)
                AcceptButton = button;
        }
    }

    public class SaveReportDialog : MessageDialog
    {
        public SaveReportDialog(string workbookName)
            : base(workbookName, Resources.ChangesNotSaved + " (" + workbookName + ")")
        {
            AddButton(Resources.Cancel, DialogResult.Cancel);
            AddButton("&No", DialogResult.No);
            AddButton("&Yes", DialogResult.Yes);
        }
    }

    public class ConfirmBudgetChangesDialog : MessageDialog
    {
        public ConfirmBudgetChangesDialog()
            : base(Resources.StoreEntriesDialogCaption, Resources.StoreEntriesDialogMessage)
        {
            AddButton(Resources.Cancel, DialogResult.Cancel);
            AddButton("&Discard", DialogResult.No);
            AddButton("&Save", DialogResult.Yes);
        }

        /// <summary>
        /// Declared with new, so it applies only through a ConfirmBudgetChangesDialog reference.
        /// Called through Form, it still returns a DialogResult.
        /// </summary>
        public new ConfirmBudgetChangesResult ShowDialog(IWin32Window owner)
        {
            switch (base.ShowDialog(owner))
            {
                case DialogResult.Yes:
                    return ConfirmBudgetChangesResult.Save;
                case DialogResult.No:
                    return ConfirmBudgetChangesResult.Discard;
                // Cancel and any other result map to Cancel, including closing with the title-bar
                // button.
                default:
                    return ConfirmBudgetChangesResult.Cancel;
            }
        }
    }

    public class StorageResultDialog : MessageDialog
    {
        public StorageResultDialog(StoreDataResultSlim result, int totalEntriesCount)
            : base(Resources.StoreEntriesDialogCaption, Describe(result, totalEntriesCount))
        {
            AddButton("OK", DialogResult.OK);
        }

        private static string Describe(StoreDataResultSlim result, int totalEntriesCount)
        {
            // A failed store shows only the error text and the server message. Counts appear only
            // on success, with the caller's total listed beside the counts from the result.
            if (!result.Success)
                return Resources.StoreResultErrorMessage + "\n" + result.Message;
            return Resources.StoreResultSuccess + "\n" +
                Resources.StoreResultNumberOfValues + ": " + totalEntriesCount + "\n" +
                Resources.StoreResultInserted + ": " + result.InsertCount + "\n" +
                Resources.StoreResultUpdated + ": " + result.UpdateCount + "\n" +
                Resources.StoreResultDeleted + ": " + result.DeleteCount + "\n" +
                Resources.StoreResultAmbiguous + ": " + result.AmbiguousCount;
        }
    }
}
