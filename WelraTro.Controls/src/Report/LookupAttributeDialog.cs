// Dialog around LookupAttributeControl: picks one attribute of the dimension.
using System.Windows.Forms;
using WelraTro.Toolkit;

namespace WelraTro.Controls.Report
{
    /// <summary>
    /// The data manager goes to the attribute control at construction. After ShowDialog the caller
    /// reads SelectedAttribute.
    /// </summary>
    public class LookupAttributeDialog : Form
    {
        private readonly LookupAttributeControl m_attributes = new LookupAttributeControl { Dock = DockStyle.Fill };

        public LookupAttributeDialog(ILookupDataManager dataManager)
        {
            // Init runs before the controls are docked, so the list is loaded before the form is
            // laid out.
            m_attributes.Init(dataManager);
            Text = "Select attribute";
            ClientSize = new System.Drawing.Size(320, 380);
            StartPosition = FormStartPosition.CenterParent;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            // Right-to-left flow with Cancel added first puts Cancel at the right edge and OK to
            // its left.
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(m_attributes);
            Controls.Add(buttons);
            // Enter closes with OK and Escape with Cancel.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Passes the control's selection straight through and does not check DialogResult, so it
        /// also has a value after Cancel.
        /// </summary>
        public NameValueItem<string> SelectedAttribute
        {
            get { return m_attributes.SelectedAttribute; }
        }
    }
}
