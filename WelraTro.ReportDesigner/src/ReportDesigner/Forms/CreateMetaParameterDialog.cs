/*
 * A dialog that offers three command links whose DialogResult values are Yes (add the parameter),
 * No (add it with its default) and Cancel (no parameter). After the controls are built, the
 * constructor appends the parameter's default value to the second link's text.
 */
namespace WelraTro.ReportDesigner.Forms
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using WelraTro.Controls;
    using WelraTro.ReportDesigner.Shared.ViewModels.Windows;

    internal class CreateMetaParameterDialog : Form
    {
        private IContainer components;
        private CommandLink cl_addParameter;
        private CommandLink cl_addParameterWithDefault;
        private CommandLink cl_noParameter;
        private Label l_messageText;

        public CreateMetaParameterDialog(MetaParameterInfo metaParameter)
        {
            this.InitializeComponent();
            // This must follow InitializeComponent, because it extends the link text that
            // ApplyResources has just loaded.
            this.UpdateCreateMetaParameterDefaultLabel(metaParameter);
        }

        private void UpdateCreateMetaParameterDefaultLabel(MetaParameterInfo metaParameter)
        {
            // A null, empty or whitespace default leaves the link text as loaded. A default of
            // "Total" turns "Add with default" into "Add with default (Total)".
            if (!string.IsNullOrWhiteSpace(metaParameter.Default))
            {
                var text = this.cl_addParameterWithDefault.Text + " (" + metaParameter.Default + ")";
                this.cl_addParameterWithDefault.Text = text;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CreateMetaParameterDialog));
            this.cl_addParameter = new CommandLink();
            this.cl_addParameterWithDefault = new CommandLink();
            this.cl_noParameter = new CommandLink();
            this.l_messageText = new Label();
            Label l_metaParameter = new Label();
            this.SuspendLayout();
            // 
            // l_metaParameter
            // 
            resources.ApplyResources(l_metaParameter, "l_metaParameter");
            l_metaParameter.ForeColor = Color.FromArgb(33, 115, 70);
            l_metaParameter.Name = "l_metaParameter";
            // 
            // cl_addParameter
            // 
            this.cl_addParameter.DialogResult = DialogResult.Yes;
            resources.ApplyResources(this.cl_addParameter, "cl_addParameter");
            this.cl_addParameter.Name = "cl_addParameter";
            this.cl_addParameter.UseVisualStyleBackColor = true;
            // 
            // cl_addParameterWithDefault
            // 
            resources.ApplyResources(this.cl_addParameterWithDefault, "cl_addParameterWithDefault");
            this.cl_addParameterWithDefault.DialogResult = DialogResult.No;
            this.cl_addParameterWithDefault.Name = "cl_addParameterWithDefault";
            this.cl_addParameterWithDefault.UseVisualStyleBackColor = true;
            // 
            // cl_noParameter
            // 
            this.cl_noParameter.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.cl_noParameter, "cl_noParameter");
            this.cl_noParameter.Name = "cl_noParameter";
            this.cl_noParameter.UseVisualStyleBackColor = true;
            // 
            // l_messageText
            // 
            resources.ApplyResources(this.l_messageText, "l_messageText");
            this.l_messageText.Name = "l_messageText";
            // 
            // CreateMetaParameterDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.l_messageText);
            this.Controls.Add(this.cl_noParameter);
            this.Controls.Add(this.cl_addParameterWithDefault);
            this.Controls.Add(this.cl_addParameter);
            this.Controls.Add(l_metaParameter);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateMetaParameterDialog";
            this.ShowIcon = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
