namespace SageLcdWriter
{
    partial class EditProcessMap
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

        private void InitializeComponent()
        {
            this.lblProcessName = new System.Windows.Forms.Label();
            this.txtProcessName = new System.Windows.Forms.TextBox();
            this.chkTripleTap = new System.Windows.Forms.CheckBox();
            this.lbKeys = new System.Windows.Forms.ListBox();
            this.pgAction = new System.Windows.Forms.PropertyGrid();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblProcessName
            // 
            this.lblProcessName.AutoSize = true;
            this.lblProcessName.Location = new System.Drawing.Point(12, 15);
            this.lblProcessName.Name = "lblProcessName";
            this.lblProcessName.Text = "Process name";
            // 
            // txtProcessName
            // 
            this.txtProcessName.Location = new System.Drawing.Point(100, 12);
            this.txtProcessName.Name = "txtProcessName";
            this.txtProcessName.Size = new System.Drawing.Size(200, 20);
            this.txtProcessName.TabIndex = 0;
            // 
            // chkTripleTap
            // 
            this.chkTripleTap.AutoSize = true;
            this.chkTripleTap.Location = new System.Drawing.Point(320, 14);
            this.chkTripleTap.Name = "chkTripleTap";
            this.chkTripleTap.TabIndex = 1;
            this.chkTripleTap.Text = "Enable triple tap";
            // 
            // lbKeys
            // 
            this.lbKeys.FormattingEnabled = true;
            this.lbKeys.Location = new System.Drawing.Point(12, 45);
            this.lbKeys.Name = "lbKeys";
            this.lbKeys.Size = new System.Drawing.Size(150, 407);
            this.lbKeys.TabIndex = 2;
            this.lbKeys.SelectedIndexChanged += new System.EventHandler(this.lbKeys_SelectedIndexChanged);
            // 
            // pgAction
            // 
            this.pgAction.Location = new System.Drawing.Point(175, 45);
            this.pgAction.Name = "pgAction";
            this.pgAction.Size = new System.Drawing.Size(367, 407);
            this.pgAction.TabIndex = 3;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(386, 465);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(467, 465);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            // 
            // EditProcessMap
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(554, 500);
            this.Controls.Add(this.lblProcessName);
            this.Controls.Add(this.txtProcessName);
            this.Controls.Add(this.chkTripleTap);
            this.Controls.Add(this.lbKeys);
            this.Controls.Add(this.pgAction);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "EditProcessMap";
            this.Text = "EditKeyMap";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblProcessName;
        private System.Windows.Forms.TextBox txtProcessName;
        private System.Windows.Forms.CheckBox chkTripleTap;
        private System.Windows.Forms.ListBox lbKeys;
        private System.Windows.Forms.PropertyGrid pgAction;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
