namespace WelraTro.Controls.Configuration
{
    partial class KpiEditorControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox1;
        private WelraTro.Controls.General.AvalonEditor m_formulaEditor;
        private ModuleTreeControl m_moduleTree;
        private Infragistics.Win.Misc.UltraLabel m_ValidationResult;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button buttonRightParantesis;
        private System.Windows.Forms.Button buttonLeftParantesis;
        private System.Windows.Forms.Button buttonDivide;
        private System.Windows.Forms.Button buttonMultiply;
        private System.Windows.Forms.Button buttonMinus;
        private System.Windows.Forms.Button buttonPlus;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KpiEditorControl));
            ItemNodeDataObjectResolver itemNodeDataObjectResolver1 = new ItemNodeDataObjectResolver();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.m_moduleTree = new ModuleTreeControl();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.ultraGroupBox1 = new Infragistics.Win.Misc.UltraGroupBox();
            this.m_formulaEditor = new WelraTro.Controls.General.AvalonEditor();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonRightParantesis = new System.Windows.Forms.Button();
            this.buttonLeftParantesis = new System.Windows.Forms.Button();
            this.buttonDivide = new System.Windows.Forms.Button();
            this.buttonMultiply = new System.Windows.Forms.Button();
            this.buttonMinus = new System.Windows.Forms.Button();
            this.buttonPlus = new System.Windows.Forms.Button();
            this.m_ValidationResult = new Infragistics.Win.Misc.UltraLabel();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).BeginInit();
            this.ultraGroupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
            this.splitContainer1.Panel1.Controls.Add(this.m_moduleTree);
            // 
            // splitContainer1.Panel2
            // 
            resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            // 
            // m_moduleTree
            // 
            resources.ApplyResources(this.m_moduleTree, "m_moduleTree");
            this.m_moduleTree.ItemNodeDataObjectResolver = itemNodeDataObjectResolver1;
            this.m_moduleTree.Name = "m_moduleTree";
            this.m_moduleTree.Load += new System.EventHandler(this.m_moduleTree_Load);
            // 
            // splitContainer2
            // 
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            resources.ApplyResources(this.splitContainer2.Panel1, "splitContainer2.Panel1");
            this.splitContainer2.Panel1.Controls.Add(this.ultraGroupBox1);
            // 
            // splitContainer2.Panel2
            // 
            resources.ApplyResources(this.splitContainer2.Panel2, "splitContainer2.Panel2");
            this.splitContainer2.Panel2.Controls.Add(this.panel1);
            this.splitContainer2.Panel2.Controls.Add(this.m_ValidationResult);
            // 
            // ultraGroupBox1
            // 
            resources.ApplyResources(this.ultraGroupBox1, "ultraGroupBox1");
            this.ultraGroupBox1.Controls.Add(this.m_formulaEditor);
            this.ultraGroupBox1.Name = "ultraGroupBox1";
            // 
            // m_formulaEditor
            // 
            resources.ApplyResources(this.m_formulaEditor, "m_formulaEditor");
            this.m_formulaEditor.Name = "m_formulaEditor";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.buttonRightParantesis);
            this.panel1.Controls.Add(this.buttonLeftParantesis);
            this.panel1.Controls.Add(this.buttonDivide);
            this.panel1.Controls.Add(this.buttonMultiply);
            this.panel1.Controls.Add(this.buttonMinus);
            this.panel1.Controls.Add(this.buttonPlus);
            this.panel1.Name = "panel1";
            // 
            // buttonRightParantesis
            // 
            resources.ApplyResources(this.buttonRightParantesis, "buttonRightParantesis");
            this.buttonRightParantesis.Name = "buttonRightParantesis";
            this.buttonRightParantesis.UseVisualStyleBackColor = true;
            this.buttonRightParantesis.Click += new System.EventHandler(this.buttonInsertChar_Click);
            // 
            // buttonLeftParantesis
            // 
            resources.ApplyResources(this.buttonLeftParantesis, "buttonLeftParantesis");
            this.buttonLeftParantesis.Name = "buttonLeftParantesis";
            this.buttonLeftParantesis.UseVisualStyleBackColor = true;
            this.buttonLeftParantesis.Click += new System.EventHandler(this.buttonInsertChar_Click);
            // 
            // buttonDivide
            // 
            resources.ApplyResources(this.buttonDivide, "buttonDivide");
            this.buttonDivide.Name = "buttonDivide";
            this.buttonDivide.UseVisualStyleBackColor = true;
            this.buttonDivide.Click += new System.EventHandler(this.buttonInsertChar_Click);
            // 
            // buttonMultiply
            // 
            resources.ApplyResources(this.buttonMultiply, "buttonMultiply");
            this.buttonMultiply.Name = "buttonMultiply";
            this.buttonMultiply.UseVisualStyleBackColor = true;
            this.buttonMultiply.Click += new System.EventHandler(this.buttonInsertChar_Click);
            // 
            // buttonMinus
            // 
            resources.ApplyResources(this.buttonMinus, "buttonMinus");
            this.buttonMinus.Name = "buttonMinus";
            this.buttonMinus.UseVisualStyleBackColor = true;
            this.buttonMinus.Click += new System.EventHandler(this.buttonInsertChar_Click);
            // 
            // buttonPlus
            // 
            resources.ApplyResources(this.buttonPlus, "buttonPlus");
            this.buttonPlus.Name = "buttonPlus";
            this.buttonPlus.UseVisualStyleBackColor = true;
            this.buttonPlus.Click += new System.EventHandler(this.buttonInsertChar_Click);
            // 
            // m_ValidationResult
            // 
            resources.ApplyResources(this.m_ValidationResult, "m_ValidationResult");
            this.m_ValidationResult.Name = "m_ValidationResult";
            // 
            // KpiEditorControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "KpiEditorControl";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).EndInit();
            this.ultraGroupBox1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
