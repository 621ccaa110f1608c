/*
 * Modal form that edits the formula of one KpiNode through an embedded KpiEditorControl. The
 * constructor hands the context, integration name and node to that control. The OK button follows
 * the control's validation result, and when the form closes with OK the control's formula is
 * written back into the node passed in, which KpiNode returns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using WelraTro.ReportDesigner;
using WelraTro.Reporting;
using WelraTro.Toolkit.Forms;
using WelraTro.Framework;

namespace WelraTro.Controls.Configuration
{
    public partial class KpiEditor : Form
    {
        #region Fields (5) 

        private ConfigurationContext m_context;
        /// <summary>
        /// This is the caller's own node object, so closing with OK changes it in place.
        /// </summary>
        private KpiNode m_kpiNode;
        private readonly string _integrationName;

        #endregion Fields 

        #region Constructors (1) 

        public KpiEditor(ConfigurationContext context, KpiNode kpiNode, string integrationName)
        {
            InitializeComponent();

            m_context = context;
            m_kpiNode = kpiNode;
            _integrationName = integrationName;

            m_kpiEditorControl.Context = m_context;
            m_kpiEditorControl.IntegrationName = _integrationName;
            m_kpiEditorControl.KpiNode = kpiNode;

            m_listHeader.Image = Resources.Img_gauge_32;
        }

        #endregion Constructors 

        #region Properties (1) 

        public KpiNode KpiNode
        {
            get { return m_kpiNode; }
        }

        #endregion Properties 

        #region Methods (4) 

        // Private Methods (4) 

        private void KpiSetDialog_Load(object sender, EventArgs e)
        {
        }

        private void m_ok_Click(object sender, EventArgs e)
        {
          
        }

        private void m_kpiEditorControl_ContainsErrorsChanged(object sender, KpiEditorControl.FormulaErrorChangedEventArgs e)
        {
            // OK stays usable only while the control reports a valid formula.
            m_ok.Enabled = e.ValidationResult.IsValid;
        }

        private void KpiEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only an OK close writes the formula back; Cancel or closing the window leaves the
            // node untouched.
            if (DialogResult == DialogResult.OK)
            {
                m_kpiNode.Formula = m_kpiEditorControl.Formula;
            }
        }

        #endregion Methods 
    }
}
