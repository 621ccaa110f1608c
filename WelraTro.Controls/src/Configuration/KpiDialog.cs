/*
 * Dialog that hosts a KPIControl for one integration and exposes the control's selection and
 * change flag to the caller after it closes. The constructor only stores the context and
 * integration name; they are handed to the control, and the list is filled, when the form loads.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using WelraTro.Framework;
using WelraTro.Reporting;
using WelraTro.Toolkit.Forms;

namespace WelraTro.Controls.Configuration
{
    public partial class KPIDialog : Form
    {
        #region Constructors (1) 

        public KPIDialog(ConfigurationContext context, string integrationName)
        {
            InitializeComponent();

            listHeader1.Image = WelraTro.Framework.Resources.Img_gauge_32;

            _context = context;
            _integrationName = integrationName;
        }

        #endregion Constructors 

        #region Properties (2) 

        public KpiSetInfo SelectedExpressionSet
        {
            get { return m_kpiControl.SelectedKpiSet; }
        }

        public bool ExpressionSetChanged
        {
            get { return m_kpiControl.KpiSetChanged; }
        }

        #endregion Properties 
        #region Fields (2)

        private readonly string _integrationName;
        private ConfigurationContext _context;

        #endregion Fields

        #region Methods (2) 

        // Private Methods (1) 

        private void KPIDialog_Load(object sender, EventArgs e)
        {
            // Context must be set before Populate, which throws without it.
            m_kpiControl.Context = _context;
            m_kpiControl.IntegrationName = _integrationName;
            m_kpiControl.Populate();
        }

        #endregion Methods 
    }
}
