namespace WelraTro.ReportDesigner.Forms
{
    partial class RunPane
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RunPane));
            this._commandPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.btnSaveData = new System.Windows.Forms.Button();
            this._runSplitButton = new WelraTro.Controls.SplitButton();
            this._runStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._runItem = new System.Windows.Forms.ToolStripMenuItem();
            this._publishItem = new System.Windows.Forms.ToolStripMenuItem();
            this._toolStrip = new System.Windows.Forms.ToolStrip();
            this._progressBar = new System.Windows.Forms.ToolStripProgressBar();
            this._runTimeLabel = new System.Windows.Forms.ToolStripLabel();
            this._timer = new System.Windows.Forms.Timer(this.components);
            this._statusPanel = new WelraTro.Controls.StatusControl();
            this._paramsPane = new WelraTro.Controls.Report.ParameterContainer();
            this._commandPanel.SuspendLayout();
            this._runStrip.SuspendLayout();
            this._toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _commandPanel
            // 
            this._commandPanel.Controls.Add(this.btnSaveData);
            this._commandPanel.Controls.Add(this._runSplitButton);
            resources.ApplyResources(this._commandPanel, "_commandPanel");
            this._commandPanel.Name = "_commandPanel";
            // 
            // btnSaveData
            // 
            resources.ApplyResources(this.btnSaveData, "btnSaveData");
            this.btnSaveData.Name = "btnSaveData";
            this.btnSaveData.UseVisualStyleBackColor = true;
            this.btnSaveData.Click += new System.EventHandler(this.btnSaveData_Click);
            // 
            // _runSplitButton
            // 
            resources.ApplyResources(this._runSplitButton, "_runSplitButton");
            this._runSplitButton.AutoSize = false;
            this._runSplitButton.Name = "_runSplitButton";
            this._runSplitButton.UseVisualStyleBackColor = true;
            this._runSplitButton.Click += new System.EventHandler(this.Run_Click);
            // 
            // _runStrip
            // 
            this._runStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._runItem,
            this._publishItem});
            this._runStrip.Name = "_runStrip";
            this._runStrip.ShowCheckMargin = true;
            this._runStrip.ShowImageMargin = false;
            resources.ApplyResources(this._runStrip, "_runStrip");
            // 
            // _runItem
            // 
            this._runItem.Checked = true;
            this._runItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this._runItem.Name = "_runItem";
            resources.ApplyResources(this._runItem, "_runItem");
            this._runItem.Click += new System.EventHandler(this.RunStripItem_Click);
            // 
            // _publishItem
            // 
            this._publishItem.Name = "_publishItem";
            resources.ApplyResources(this._publishItem, "_publishItem");
            this._publishItem.Click += new System.EventHandler(this.RunStripItem_Click);
            // 
            // _toolStrip
            // 
            resources.ApplyResources(this._toolStrip, "_toolStrip");
            this._toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._progressBar,
            this._runTimeLabel});
            this._toolStrip.Name = "_toolStrip";
            // 
            // _progressBar
            // 
            this._progressBar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            resources.ApplyResources(this._progressBar, "_progressBar");
            this._progressBar.MarqueeAnimationSpeed = 50;
            this._progressBar.Name = "_progressBar";
            this._progressBar.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this._progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // _runTimeLabel
            // 
            this._runTimeLabel.ForeColor = System.Drawing.SystemColors.GrayText;
            this._runTimeLabel.Name = "_runTimeLabel";
            resources.ApplyResources(this._runTimeLabel, "_runTimeLabel");
            // 
            // _timer
            // 
            this._timer.Interval = 250;
            this._timer.Tick += new System.EventHandler(this.Timer_Tick);
            // 
            // _statusPanel
            // 
            resources.ApplyResources(this._statusPanel, "_statusPanel");
            this._statusPanel.Name = "_statusPanel";
            this._statusPanel.Link2Clicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.StatusPanel_Link2Clicked);
            // 
            // _paramsPane
            // 
            resources.ApplyResources(this._paramsPane, "_paramsPane");
            this._paramsPane.CollapsibleDefault = true;
            this._paramsPane.Name = "_paramsPane";
            this._paramsPane.ValuesChanged += new WelraTro.Controls.Report.ParameterChangedEventHandler(this.ParamsPane_ValuesChanged);
            this._paramsPane.Lookup += new WelraTro.Controls.Report.ParameterLookupEventHandler(this.ParamsPane_Lookup);
            // 
            // RunPane
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._statusPanel);
            this.Controls.Add(this._paramsPane);
            this.Controls.Add(this._commandPanel);
            this.Controls.Add(this._toolStrip);
            this.Name = "RunPane";
            this._commandPanel.ResumeLayout(false);
            this._runStrip.ResumeLayout(false);
            this._toolStrip.ResumeLayout(false);
            this._toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel _commandPanel;
        private WelraTro.Controls.SplitButton _runSplitButton;
        private WelraTro.Controls.Report.ParameterContainer _paramsPane;
        private WelraTro.Controls.StatusControl _statusPanel;
        private System.Windows.Forms.ToolStrip _toolStrip;
        private System.Windows.Forms.ToolStripProgressBar _progressBar;
        private System.Windows.Forms.ContextMenuStrip _runStrip;
        private System.Windows.Forms.ToolStripMenuItem _runItem;
        private System.Windows.Forms.ToolStripMenuItem _publishItem;
        private System.Windows.Forms.Timer _timer;
        private System.Windows.Forms.ToolStripLabel _runTimeLabel;
        private System.Windows.Forms.Button btnSaveData;
    }
}
