namespace WelraTro.ReportDesigner
{
    partial class MainRibbon : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public MainRibbon()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainRibbon));
            this.SOLRODORTab = this.Factory.CreateRibbonTab();
            this.InitGroup = this.Factory.CreateRibbonGroup();
            this.Spacer = this.Factory.CreateRibbonLabel();
            this.ReportGroup = this.Factory.CreateRibbonGroup();
            this.ConfigGroup = this.Factory.CreateRibbonGroup();
            this.separator1 = this.Factory.CreateRibbonSeparator();
            this.ViewGroup = this.Factory.CreateRibbonGroup();
            this.DesignGroup = this.Factory.CreateRibbonGroup();
            this.HelpGroup = this.Factory.CreateRibbonGroup();
            this.Connect = this.Factory.CreateRibbonButton();
            this.Loading = this.Factory.CreateRibbonButton();
            this.UploadReport = this.Factory.CreateRibbonButton();
            this.Configuration = this.Factory.CreateRibbonButton();
            this.Properties = this.Factory.CreateRibbonButton();
            this.Options = this.Factory.CreateRibbonButton();
            this.ToggleDesigner = this.Factory.CreateRibbonToggleButton();
            this.ToggleLayout = this.Factory.CreateRibbonToggleButton();
            this.ToggleSelections = this.Factory.CreateRibbonToggleButton();
            this.ToggleParameters = this.Factory.CreateRibbonToggleButton();
            this.ToggleAutoParameter = this.Factory.CreateRibbonToggleButton();
            this.OpenHelpButton = this.Factory.CreateRibbonButton();
            this.SOLRODORTab.SuspendLayout();
            this.InitGroup.SuspendLayout();
            this.ReportGroup.SuspendLayout();
            this.ConfigGroup.SuspendLayout();
            this.ViewGroup.SuspendLayout();
            this.DesignGroup.SuspendLayout();
            this.HelpGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // SOLRODORTab
            // 
            this.SOLRODORTab.Groups.Add(this.InitGroup);
            this.SOLRODORTab.Groups.Add(this.ReportGroup);
            this.SOLRODORTab.Groups.Add(this.ConfigGroup);
            this.SOLRODORTab.Groups.Add(this.ViewGroup);
            this.SOLRODORTab.Groups.Add(this.DesignGroup);
            this.SOLRODORTab.Groups.Add(this.HelpGroup);
            resources.ApplyResources(this.SOLRODORTab, "SOLRODORTab");
            this.SOLRODORTab.Name = "SOLRODORTab";
            // 
            // InitGroup
            // 
            this.InitGroup.Items.Add(this.Connect);
            this.InitGroup.Items.Add(this.Spacer);
            this.InitGroup.Items.Add(this.Loading);
            this.InitGroup.Name = "InitGroup";
            // 
            // Spacer
            // 
            resources.ApplyResources(this.Spacer, "Spacer");
            this.Spacer.Name = "Spacer";
            this.Spacer.ShowLabel = false;
            // 
            // ReportGroup
            // 
            this.ReportGroup.Items.Add(this.UploadReport);
            resources.ApplyResources(this.ReportGroup, "ReportGroup");
            this.ReportGroup.Name = "ReportGroup";
            // 
            // ConfigGroup
            // 
            this.ConfigGroup.Items.Add(this.Configuration);
            this.ConfigGroup.Items.Add(this.Properties);
            this.ConfigGroup.Items.Add(this.separator1);
            this.ConfigGroup.Items.Add(this.Options);
            resources.ApplyResources(this.ConfigGroup, "ConfigGroup");
            this.ConfigGroup.Name = "ConfigGroup";
            // 
            // separator1
            // 
            this.separator1.Name = "separator1";
            // 
            // ViewGroup
            // 
            this.ViewGroup.Items.Add(this.ToggleDesigner);
            this.ViewGroup.Items.Add(this.ToggleLayout);
            this.ViewGroup.Items.Add(this.ToggleSelections);
            this.ViewGroup.Items.Add(this.ToggleParameters);
            resources.ApplyResources(this.ViewGroup, "ViewGroup");
            this.ViewGroup.Name = "ViewGroup";
            // 
            // DesignGroup
            // 
            this.DesignGroup.Items.Add(this.ToggleAutoParameter);
            resources.ApplyResources(this.DesignGroup, "DesignGroup");
            this.DesignGroup.Name = "DesignGroup";
            // 
            // HelpGroup
            // 
            this.HelpGroup.Items.Add(this.OpenHelpButton);
            resources.ApplyResources(this.HelpGroup, "HelpGroup");
            this.HelpGroup.Name = "HelpGroup";
            // 
            // Connect
            // 
            this.Connect.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            resources.ApplyResources(this.Connect, "Connect");
            this.Connect.Name = "Connect";
            this.Connect.ShowImage = true;
            this.Connect.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.Connect_Click);
            // 
            // Loading
            // 
            resources.ApplyResources(this.Loading, "Loading");
            this.Loading.Name = "Loading";
            this.Loading.ShowImage = true;
            // 
            // UploadReport
            // 
            this.UploadReport.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            resources.ApplyResources(this.UploadReport, "UploadReport");
            this.UploadReport.Name = "UploadReport";
            this.UploadReport.ShowImage = true;
            this.UploadReport.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.UploadReport_Click);
            // 
            // Configuration
            // 
            this.Configuration.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            resources.ApplyResources(this.Configuration, "Configuration");
            this.Configuration.Name = "Configuration";
            this.Configuration.ShowImage = true;
            this.Configuration.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.Configuration_Click);
            // 
            // Properties
            // 
            this.Properties.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            resources.ApplyResources(this.Properties, "Properties");
            this.Properties.Name = "Properties";
            this.Properties.OfficeImageId = "FileProperties";
            this.Properties.ShowImage = true;
            this.Properties.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.Properties_Click);
            // 
            // Options
            // 
            this.Options.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            resources.ApplyResources(this.Options, "Options");
            this.Options.Name = "Options";
            this.Options.OfficeImageId = "FilePrepareMenu";
            this.Options.ShowImage = true;
            this.Options.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.OtherOptions_Click);
            // 
            // ToggleDesigner
            // 
            this.ToggleDesigner.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            resources.ApplyResources(this.ToggleDesigner, "ToggleDesigner");
            this.ToggleDesigner.Name = "ToggleDesigner";
            this.ToggleDesigner.OfficeImageId = "TableDesign";
            this.ToggleDesigner.ShowImage = true;
            this.ToggleDesigner.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ToggleDesigner_Click);
            // 
            // ToggleLayout
            // 
            this.ToggleLayout.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            resources.ApplyResources(this.ToggleLayout, "ToggleLayout");
            this.ToggleLayout.Name = "ToggleLayout";
            this.ToggleLayout.OfficeImageId = "CreateTableInDesignView";
            this.ToggleLayout.ShowImage = true;
            this.ToggleLayout.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ToggleLayout_Click);
            // 
            // ToggleSelections
            // 
            this.ToggleSelections.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            resources.ApplyResources(this.ToggleSelections, "ToggleSelections");
            this.ToggleSelections.Name = "ToggleSelections";
            this.ToggleSelections.OfficeImageId = "ZoomToSelection";
            this.ToggleSelections.ShowImage = true;
            this.ToggleSelections.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ViewSelections_Click);
            // 
            // ToggleParameters
            // 
            this.ToggleParameters.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            resources.ApplyResources(this.ToggleParameters, "ToggleParameters");
            this.ToggleParameters.Name = "ToggleParameters";
            this.ToggleParameters.ShowImage = true;
            this.ToggleParameters.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ToggleParameters_Click);
            // 
            // ToggleAutoParameter
            // 
            resources.ApplyResources(this.ToggleAutoParameter, "ToggleAutoParameter");
            this.ToggleAutoParameter.Name = "ToggleAutoParameter";
            this.ToggleAutoParameter.ShowImage = true;
            this.ToggleAutoParameter.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ToggleAutoParameter_Click);
            // 
            // OpenHelpButton
            // 
            this.OpenHelpButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            resources.ApplyResources(this.OpenHelpButton, "OpenHelpButton");
            this.OpenHelpButton.Name = "OpenHelpButton";
            this.OpenHelpButton.OfficeImageId = "About";
            this.OpenHelpButton.ShowImage = true;
            this.OpenHelpButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.OpenHelpButton_Click);
            // 
            // MainRibbon
            // 
            this.Name = "MainRibbon";
            this.RibbonType = "Microsoft.Excel.Workbook";
            this.Tabs.Add(this.SOLRODORTab);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.MainRibbon_Load);
            this.SOLRODORTab.ResumeLayout(false);
            this.SOLRODORTab.PerformLayout();
            this.InitGroup.ResumeLayout(false);
            this.InitGroup.PerformLayout();
            this.ReportGroup.ResumeLayout(false);
            this.ReportGroup.PerformLayout();
            this.ConfigGroup.ResumeLayout(false);
            this.ConfigGroup.PerformLayout();
            this.ViewGroup.ResumeLayout(false);
            this.ViewGroup.PerformLayout();
            this.DesignGroup.ResumeLayout(false);
            this.DesignGroup.PerformLayout();
            this.HelpGroup.ResumeLayout(false);
            this.HelpGroup.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        internal Microsoft.Office.Tools.Ribbon.RibbonTab SOLRODORTab;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup InitGroup;
        internal Microsoft.Office.Tools.Ribbon.RibbonLabel Spacer;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup ReportGroup;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup ConfigGroup;
        internal Microsoft.Office.Tools.Ribbon.RibbonSeparator separator1;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup ViewGroup;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton Connect;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton Loading;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton UploadReport;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton Configuration;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton Properties;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton Options;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton ToggleDesigner;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton ToggleLayout;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton ToggleSelections;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup DesignGroup;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton ToggleParameters;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton ToggleAutoParameter;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup HelpGroup;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton OpenHelpButton;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
    internal sealed class ThisRibbonCollection : Microsoft.Office.Tools.Ribbon.RibbonCollectionBase
    {
        internal ThisRibbonCollection(Microsoft.Office.Tools.Ribbon.RibbonFactory factory)
            : base(factory)
        {
        }

        internal MainRibbon MainRibbon
        {
            get { return this.GetRibbon<MainRibbon>(); }
        }
    }
}
