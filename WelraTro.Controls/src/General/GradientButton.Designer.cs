using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace WelraTro.Controls.General
{
    public partial class GradientButton
    {
        private System.ComponentModel.IContainer components;

        private GradientPanel m_panel;
        private LinkControl m_text;
        private System.Windows.Forms.PictureBox m_icon;

        private void InitializeComponent()
        {
            // WARNING: Do not modify the content of this method with the code editor.
	
					   System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GradientButton));
					   this.m_panel = new WelraTro.Controls.GradientPanel();
					   this.m_icon = new System.Windows.Forms.PictureBox();
					   this.m_text = new WelraTro.Controls.LinkControl();
					   this.m_panel.SuspendLayout();
					   ((System.ComponentModel.ISupportInitialize)(this.m_icon)).BeginInit();
					   this.SuspendLayout();
					   // 
					   // m_panel
					   // 
					   this.m_panel.Border = false;
					   this.m_panel.Controls.Add(this.m_icon);
					   this.m_panel.Controls.Add(this.m_text);
					   resources.ApplyResources(this.m_panel, "m_panel");
					   this.m_panel.Name = "m_panel";
					   this.m_panel.SelectOnClick = false;
					   this.m_panel.Click += new System.EventHandler(this.m_panel_Click);
					   this.m_panel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_panel_MouseDown);
					   // 
					   // m_icon
					   // 
					   this.m_icon.BackColor = System.Drawing.Color.Transparent;
					   resources.ApplyResources(this.m_icon, "m_icon");
					   this.m_icon.Name = "m_icon";
					   this.m_icon.TabStop = false;
					   // 
					   // m_text
					   // 
					   this.m_text.DisabledLinkColor = System.Drawing.SystemColors.InactiveCaptionText;
					   this.m_text.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(39)))), ((int)(((byte)(153)))), ((int)(((byte)(255)))));
					   resources.ApplyResources(this.m_text, "m_text");
					   this.m_text.MaximumSize = new System.Drawing.Size(70, 14);
					   this.m_text.MinimumSize = new System.Drawing.Size(70, 14);
					   this.m_text.Name = "m_text";
					   // 
					   // GradientButton
					   // 
					   resources.ApplyResources(this, "$this");
					   this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
					   this.Controls.Add(this.m_panel);
					   this.Name = "GradientButton";
					   this.Resize += new System.EventHandler(this.GradientButton_Resize);
					   this.m_panel.ResumeLayout(false);
					   this.m_panel.PerformLayout();
					   ((System.ComponentModel.ISupportInitialize)(this.m_icon)).EndInit();
					   this.ResumeLayout(false);

        }
    }
}
