namespace SageLcdWriter
{
    partial class EditProcessMaps
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditProcessMaps));
            this.lbProcessMaps = new System.Windows.Forms.ListBox();
            this.btnNew = new System.Windows.Forms.Button();
            this.btnImportMPK = new System.Windows.Forms.Button();
            this.btnCreateFrom = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.btnClose = new System.Windows.Forms.Button();
            this.btnEditMap = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.SuspendLayout();
            // 
            // lbProcessMaps
            // 
            this.lbProcessMaps.FormattingEnabled = true;
            this.lbProcessMaps.Location = new System.Drawing.Point(12, 12);
            this.lbProcessMaps.Name = "lbProcessMaps";
            this.lbProcessMaps.Size = new System.Drawing.Size(380, 485);
            this.lbProcessMaps.Sorted = true;
            this.lbProcessMaps.TabIndex = 0;
            this.lbProcessMaps.DoubleClick += new System.EventHandler(this.lbProcessMaps_DoubleClick);
            // 
            // btnNew
            // 
            this.btnNew.Location = new System.Drawing.Point(410, 12);
            this.btnNew.Name = "btnNew";
            this.btnNew.Size = new System.Drawing.Size(129, 23);
            this.btnNew.TabIndex = 1;
            this.btnNew.Text = "Create Map";
            this.toolTip1.SetToolTip(this.btnNew, "Create a new key mapping.");
            this.btnNew.UseVisualStyleBackColor = true;
            this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
            // 
            // btnImportMPK
            // 
            this.btnImportMPK.Location = new System.Drawing.Point(410, 415);
            this.btnImportMPK.Name = "btnImportMPK";
            this.btnImportMPK.Size = new System.Drawing.Size(129, 23);
            this.btnImportMPK.TabIndex = 2;
            this.btnImportMPK.Text = "Import MPK";
            this.toolTip1.SetToolTip(this.btnImportMPK, "Import a MPK");
            this.btnImportMPK.UseVisualStyleBackColor = true;
            this.btnImportMPK.Visible = false;
            this.btnImportMPK.Click += new System.EventHandler(this.btnImportMPK_Click);
            // 
            // btnCreateFrom
            // 
            this.btnCreateFrom.Location = new System.Drawing.Point(410, 41);
            this.btnCreateFrom.Name = "btnCreateFrom";
            this.btnCreateFrom.Size = new System.Drawing.Size(129, 23);
            this.btnCreateFrom.TabIndex = 3;
            this.btnCreateFrom.Text = "Create Map From";
            this.toolTip1.SetToolTip(this.btnCreateFrom, "Create a new key mapping using selected item as a template.");
            this.btnCreateFrom.UseVisualStyleBackColor = true;
            this.btnCreateFrom.Click += new System.EventHandler(this.btnCreateFrom_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(410, 474);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(129, 23);
            this.btnClose.TabIndex = 4;
            this.btnClose.Text = "Close";
            this.toolTip1.SetToolTip(this.btnClose, "Close this form.");
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnEditMap
            // 
            this.btnEditMap.Location = new System.Drawing.Point(410, 70);
            this.btnEditMap.Name = "btnEditMap";
            this.btnEditMap.Size = new System.Drawing.Size(129, 23);
            this.btnEditMap.TabIndex = 5;
            this.btnEditMap.Text = "Edit Map";
            this.toolTip1.SetToolTip(this.btnEditMap, "Edit selected key mapping.");
            this.btnEditMap.UseVisualStyleBackColor = true;
            this.btnEditMap.Click += new System.EventHandler(this.btnEditMap_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            this.openFileDialog1.Filter = "MPK|*.mpk";
            // 
            // EditProcessMaps
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(554, 508);
            this.Controls.Add(this.btnEditMap);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnCreateFrom);
            this.Controls.Add(this.btnImportMPK);
            this.Controls.Add(this.btnNew);
            this.Controls.Add(this.lbProcessMaps);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "EditProcessMaps";
            this.Text = "EditKeyMaps";
            this.Load += new System.EventHandler(this.EditKeyMaps_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListBox lbProcessMaps;
        private System.Windows.Forms.Button btnNew;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button btnImportMPK;
        private System.Windows.Forms.Button btnCreateFrom;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Button btnEditMap;
    }
}
