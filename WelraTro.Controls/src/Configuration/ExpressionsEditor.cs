/*
 * Modal editor for one expression set. Load hands the context and the set to the embedded
 * ExpressionEditorControl, and ExpressionSet reads the result back from that control. The OK
 * button is enabled when the control reports an update, and that enabled state also tells the
 * cancel handler whether there are changes to confirm discarding. Clicking OK fills in blank set
 * and node names before the dialog closes.
 */
#region Using references

using System;
using System.Windows.Forms;
using WelraTro.Framework;
using WelraTro.Reporting;
using WelraTro.Toolkit.Forms;

#endregion Using references

namespace WelraTro.Controls.Configuration
{
    public partial class ExpressionsEditor : Form
    {
        #region Ctors

        public ExpressionsEditor(ConfigurationContext context, ExpressionSetInfo expressionSet)
        {
            InitializeComponent();

            m_context = context;
            m_expressionSet = expressionSet;

            m_listHeader.Image = Resources.funnel_32;
        }

        #endregion ctors

        #region Event handlers

        private void ExpressionDialog_Load(object sender, EventArgs e)
        {
            m_expressionControl.Context = m_context;
            m_expressionControl.Populate(m_expressionSet);
        }

        private void m_expressionControl_ExpressionsUpdated(object sender, ExpressionSetChangedEventArgs e)
        {
            // This enabled state doubles as the has-changes flag that m_cancel_Click checks.
            m_ok.Enabled = true;
        }

        private void m_ok_Click(object sender, EventArgs e)
        {
            // A blank Name is derived from DisplayName through GetValidName, with a null display
            // name treated as empty.
            if (string.IsNullOrWhiteSpace(ExpressionSet.Name))
            {
                ExpressionSet.Name = ExpressionNode.GetValidName(ExpressionSet.DisplayName ?? string.Empty);
            }

            if (string.IsNullOrWhiteSpace(ExpressionSet.Name))
            {
                MsgBox.WarningBox(this, Resources.ExpressionSetEmpty);
                // Setting None cancels the close that the OK button's DialogResult would otherwise
                // cause, so the editor stays open.
                DialogResult = DialogResult.None;
            }

            // Make sure all the items have a name
            foreach (var node in ExpressionSet.Nodes)
            {
                if (string.IsNullOrWhiteSpace(node.Name))
                {
                    // Spaces are stripped from whatever GetValidName returns, so "Net Sales" would
                    // become "NetSales".
                    node.Name = ExpressionNode.GetValidName(node.DisplayName).Replace(" ", "");
                }
            }
        }

        private void m_cancel_Click(object sender, EventArgs e)
        {
            if (m_ok.Enabled)
            {
                // Any answer other than Yes, including Cancel, keeps the dialog open with the
                // edits in place.
                if (MsgBox.WarningQuestionBox(this, Resources.DiscardChanges, MessageBoxButtons.YesNoCancel) != DialogResult.Yes)
                {
                    DialogResult = DialogResult.None;
                }
            }
        }

        #endregion

        #region Public Properties

        public ExpressionSetInfo ExpressionSet
        {
            get
            {
                // Returns the control's set, which is what ExpressionsControl saves after OK,
                // rather than the set passed to the constructor.
                return m_expressionControl.ExpressionSet;
            }
        }
        #endregion

        #region Private members

        private ConfigurationContext m_context;
        private readonly ExpressionSetInfo m_expressionSet;
        #endregion
    }
}
