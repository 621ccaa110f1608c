/*
 * Hosts an ExpressionsControl in a dialog that has only a cancel button, and exposes the control's
 * selection and change flag to the caller. The context and integration name given to the
 * constructor are held until Load, which hands them to the control and then runs Populate, because
 * Populate requires Context to be set.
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
    public partial class ExpressionsDialog : Form
    {
        #region Ctors

        public ExpressionsDialog(ConfigurationContext context, string integrationName)
        {
            InitializeComponent();

            listHeader1.Image = Resources.funnel_32;

            m_context = context;
            _integrationName = integrationName;
        }

        #endregion ctors

        #region Event handlers

        private void ExpressionsDialog_Load(object sender, EventArgs e)
        {
            m_expressionsControl.Context = m_context;
            m_expressionsControl.IntegrationName = _integrationName;
            m_expressionsControl.Populate();
        }

        #endregion Event handlers
        #region Member variables

        private readonly string _integrationName;

        #endregion Member variables

        #region Public Properties

        /// <summary>
        /// Read by the caller after the dialog closes; it is null when no row is selected.
        /// </summary>
        public ExpressionSetInfo SelectedExpressionSet
        {
            get
            {
                return m_expressionsControl.SelectedExpressionSet;
            }
        }

        /// <summary>
        /// True if any set was saved or deleted while the dialog was open.
        /// </summary>
        public bool ExpressionSetChanged
        {
            get
            {
                return m_expressionsControl.ExpressionSetChanged;
            }
        }

        #endregion Public Properties
        #region Private Members

        private ConfigurationContext m_context;
        #endregion Private Members
    }
}
