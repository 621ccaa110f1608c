/*
 * Extends FilterControl with up and down buttons next to the inherited label, filter, edit and
 * delete controls, names itself after the parameter, and sets the arrow and edit images once
 * designer setup is done.
 */
using System.Windows.Forms;
using Infragistics.Win.Misc;
using WelraTro.Framework;

namespace WelraTro.ReportDesigner.Forms
{
  /// <summary>
  /// Represents a control which is used to define the ordering of FilterControl objects within a container 
  /// control.
  /// </summary>
  public class ParameterFilterControl : FilterControl
  {
    private System.ComponentModel.IContainer components;
    public UltraButton DownButton;
    public UltraButton UpButton;

    /// <summary>
    /// Initializes a new instance of the ParameterFilterControl class.
    /// </summary>
    /// <param name="parameterName">SSR parameter name to associate with the FilterControl.</param>
    public ParameterFilterControl(string parameterName)
    {
            // Must run first: it creates UpButton and DownButton, which are null until then.
            InitializeComponent();
            UpButton.Appearance.Image = Resources.Img_arrow_up_blue_16;
            DownButton.Appearance.Image = Resources.Img_arrow_down_blue_16;

      // Set after InitializeComponent, which would otherwise overwrite Name with the class name.
      this.Name = parameterName;
      EditButton.Appearance.Image = Resources.Img_document_edit_16;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Each SetChildIndex call moves a control to index 0, so DownButton, called last, ends up
    /// frontmost.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (ParameterFilterControl));
      Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
      this.DownButton = new Infragistics.Win.Misc.UltraButton();
      this.UpButton = new Infragistics.Win.Misc.UltraButton();
      this.SuspendLayout();
      resources.ApplyResources((object) this.EditButton, "EditButton");
      this.m_toolTip.SetToolTip((System.Windows.Forms.Control) this.EditButton, resources.GetString("EditButton.ToolTip"));
      resources.ApplyResources((object) this.DeleteButton, "DeleteButton");
      this.m_toolTip.SetToolTip((System.Windows.Forms.Control) this.DeleteButton, resources.GetString("DeleteButton.ToolTip"));
      resources.ApplyResources((object) this.m_label, "m_label");
      this.m_label.AutoEllipsis = true;
      resources.ApplyResources((object) this.Filter, "Filter");
      appearance1.ImageHAlign = Infragistics.Win.HAlign.Center;
      resources.ApplyResources((object) appearance1.FontData, "appearance1.FontData");
      resources.ApplyResources((object) appearance1, "appearance1");
      appearance1.ForceApplyResources = "FontData|";
      this.DownButton.Appearance = appearance1;
      resources.ApplyResources((object) this.DownButton, "DownButton");
      this.DownButton.Name = "DownButton";
      this.DownButton.ShowFocusRect = false;
      this.DownButton.ShowOutline = false;
      this.m_toolTip.SetToolTip((System.Windows.Forms.Control) this.DownButton, resources.GetString("DownButton.ToolTip"));
      appearance2.ImageHAlign = Infragistics.Win.HAlign.Center;
      resources.ApplyResources((object) appearance2.FontData, "appearance2.FontData");
      resources.ApplyResources((object) appearance2, "appearance2");
      appearance2.ForceApplyResources = "FontData|";
      this.UpButton.Appearance = appearance2;
      resources.ApplyResources((object) this.UpButton, "UpButton");
      this.UpButton.Name = "UpButton";
      this.UpButton.ShowFocusRect = false;
      this.UpButton.ShowOutline = false;
      this.m_toolTip.SetToolTip((System.Windows.Forms.Control) this.UpButton, resources.GetString("UpButton.ToolTip"));
      resources.ApplyResources((object) this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add((System.Windows.Forms.Control) this.DownButton);
      this.Controls.Add((System.Windows.Forms.Control) this.UpButton);
      this.Name = nameof (ParameterFilterControl);
      this.Controls.SetChildIndex((System.Windows.Forms.Control) this.m_label, 0);
      this.Controls.SetChildIndex((System.Windows.Forms.Control) this.Filter, 0);
      this.Controls.SetChildIndex((System.Windows.Forms.Control) this.EditButton, 0);
      this.Controls.SetChildIndex((System.Windows.Forms.Control) this.DeleteButton, 0);
      this.Controls.SetChildIndex((System.Windows.Forms.Control) this.UpButton, 0);
      this.Controls.SetChildIndex((System.Windows.Forms.Control) this.DownButton, 0);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
