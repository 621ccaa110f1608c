/*
 * Adds a column icon to the FilterControl layout and names the control after the given function.
 */
using System.Windows.Forms;

namespace WelraTro.ReportDesigner.Forms
{
    public partial class AttributeFilterControl : FilterControl
    {
        public AttributeFilterControl(string functionName)
        {
            InitializeComponent();
            Icon.Image = Framework.Resources.Img_column_16;
            Name = functionName;
        }
    }
}
