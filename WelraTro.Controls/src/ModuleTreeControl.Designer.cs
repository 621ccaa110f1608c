namespace WelraTro.Controls
{
    partial class ModuleTreeControl
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModuleTreeControl));
            this.ultraExplorerBar = new Infragistics.Win.UltraWinExplorerBar.UltraExplorerBar();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.searchGroup = new System.Windows.Forms.Panel();
            this.searchText = new CueTextBox();
            this.btnClear = new System.Windows.Forms.Button();
            this.itemImages = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.ultraExplorerBar)).BeginInit();
            this.searchGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // ultraExplorerBar
            // 
            resources.ApplyResources(this.ultraExplorerBar, "ultraExplorerBar");
            this.ultraExplorerBar.GroupSettings.Style = Infragistics.Win.UltraWinExplorerBar.GroupStyle.ControlContainer;
            this.ultraExplorerBar.ImageSizeLarge = new System.Drawing.Size(24, 24);
            this.ultraExplorerBar.Name = "ultraExplorerBar";
            this.ultraExplorerBar.NavigationPaneExpansionMode = Infragistics.Win.UltraWinExplorerBar.NavigationPaneExpansionMode.OnButtonClickOrSizing;
            this.ultraExplorerBar.SettingsKey = "ModuleTreeControl.ultraExplorerBar";
            this.ultraExplorerBar.Style = Infragistics.Win.UltraWinExplorerBar.UltraExplorerBarStyle.OutlookNavigationPane;
            this.ultraExplorerBar.UseLargeGroupHeaderImages = Infragistics.Win.DefaultableBoolean.False;
            this.ultraExplorerBar.ViewStyle = Infragistics.Win.UltraWinExplorerBar.UltraExplorerBarViewStyle.Office2007;
            this.ultraExplorerBar.SelectedGroupChanged += new Infragistics.Win.UltraWinExplorerBar.SelectedGroupChangedEventHandler(this.ultraExplorerBar_SelectedGroupChanged);
            this.ultraExplorerBar.NavigationPaneCollapsing += new Infragistics.Win.UltraWinExplorerBar.NavigationPaneCollapsingEventHandler(this.ultraExplorerBar_NavigationPaneCollapsing);
            this.ultraExplorerBar.NavigationPaneExpanding += new Infragistics.Win.UltraWinExplorerBar.NavigationPaneExpandingEventHandler(this.ultraExplorerBar_NavigationPaneExpanding);
            // 
            // toolTip
            // 
            this.toolTip.AutoPopDelay = 2500;
            this.toolTip.InitialDelay = 600;
            this.toolTip.ReshowDelay = 600;
            // 
            // searchGroup
            // 
            this.searchGroup.Controls.Add(this.searchText);
            this.searchGroup.Controls.Add(this.btnClear);
            resources.ApplyResources(this.searchGroup, "searchGroup");
            this.searchGroup.Name = "searchGroup";
            // 
            // searchText
            // 
            this.searchText.ActualText = "";
            resources.ApplyResources(this.searchText, "searchText");
            this.searchText.CueBanner = "Search...";
            this.searchText.Name = "searchText";
            this.searchText.TextChanged += new System.EventHandler(this.searchText_TextChanged);
            this.searchText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.searchText_KeyPress);
            // 
            // btnClear
            // 
            resources.ApplyResources(this.btnClear, "btnClear");
            this.btnClear.Name = "btnClear";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // itemImages
            // 
            this.itemImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.itemImages, "itemImages");
            this.itemImages.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // ModuleTreeControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ultraExplorerBar);
            this.Controls.Add(this.searchGroup);
            this.Name = "ModuleTreeControl";
            ((System.ComponentModel.ISupportInitialize)(this.ultraExplorerBar)).EndInit();
            this.searchGroup.ResumeLayout(false);
            this.searchGroup.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private Infragistics.Win.UltraWinExplorerBar.UltraExplorerBar ultraExplorerBar;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ImageList itemImages;
        private System.Windows.Forms.Panel searchGroup;
        private CueTextBox searchText;
        private System.Windows.Forms.Button btnClear;
    }
}
