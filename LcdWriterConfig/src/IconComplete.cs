/*
 * A user control for editing an eight-byte LCD icon as eight stacked IconLine rows, each holding
 * one byte, under a title label. Value collects or spreads those bytes across the rows by matching
 * each row's control name to an array index.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LcdWriterConfig
{
    /// <summary>
    /// An editor to configure an icon to be written to the LCD
    /// </summary>
    public class IconComplete : System.Windows.Forms.UserControl
    {
        IconLine iconLine1;
        IconLine iconLine2;
        IconLine iconLine3;
        IconLine iconLine4;
        IconLine iconLine5;
        IconLine iconLine6;

        private System.ComponentModel.Container components = null;
        /// <summary>
        /// iconLine0 is the top row at y=22, and rows 1 to 7 follow in 12-pixel steps down to
        /// y=106.
        /// </summary>
        IconLine iconLine0;
        Label lblTitle;
        IconLine iconLine7;

        public IconComplete()
        {
            InitializeComponent();
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.iconLine1 = new LcdWriterConfig.IconLine();
            this.iconLine2 = new LcdWriterConfig.IconLine();
            this.iconLine3 = new LcdWriterConfig.IconLine();
            this.iconLine4 = new LcdWriterConfig.IconLine();
            this.iconLine5 = new LcdWriterConfig.IconLine();
            this.iconLine6 = new LcdWriterConfig.IconLine();
            this.iconLine0 = new LcdWriterConfig.IconLine();
            this.iconLine7 = new LcdWriterConfig.IconLine();
            this.lblTitle = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // iconLine1
            // 
            this.iconLine1.Location = new System.Drawing.Point(2, 34);
            this.iconLine1.Name = "iconLine1";
            this.iconLine1.Size = new System.Drawing.Size(52, 12);
            this.iconLine1.TabIndex = 20;
            this.iconLine1.Value = ((byte)(0));
            // 
            // iconLine2
            // 
            this.iconLine2.Location = new System.Drawing.Point(2, 46);
            this.iconLine2.Name = "iconLine2";
            this.iconLine2.Size = new System.Drawing.Size(52, 12);
            this.iconLine2.TabIndex = 21;
            this.iconLine2.Value = ((byte)(0));
            // 
            // iconLine3
            // 
            this.iconLine3.Location = new System.Drawing.Point(2, 58);
            this.iconLine3.Name = "iconLine3";
            this.iconLine3.Size = new System.Drawing.Size(52, 12);
            this.iconLine3.TabIndex = 22;
            this.iconLine3.Value = ((byte)(0));
            // 
            // iconLine4
            // 
            this.iconLine4.Location = new System.Drawing.Point(2, 70);
            this.iconLine4.Name = "iconLine4";
            this.iconLine4.Size = new System.Drawing.Size(52, 12);
            this.iconLine4.TabIndex = 23;
            this.iconLine4.Value = ((byte)(0));
            // 
            // iconLine5
            // 
            this.iconLine5.Location = new System.Drawing.Point(2, 82);
            this.iconLine5.Name = "iconLine5";
            this.iconLine5.Size = new System.Drawing.Size(52, 12);
            this.iconLine5.TabIndex = 24;
            this.iconLine5.Value = ((byte)(0));
            // 
            // iconLine6
            // 
            this.iconLine6.Location = new System.Drawing.Point(2, 94);
            this.iconLine6.Name = "iconLine6";
            this.iconLine6.Size = new System.Drawing.Size(52, 12);
            this.iconLine6.TabIndex = 25;
            this.iconLine6.Value = ((byte)(0));
            // 
            // iconLine0
            // 
            this.iconLine0.Location = new System.Drawing.Point(2, 22);
            this.iconLine0.Name = "iconLine0";
            this.iconLine0.Size = new System.Drawing.Size(52, 12);
            this.iconLine0.TabIndex = 0;
            this.iconLine0.Value = ((byte)(0));
            // 
            // iconLine7
            // 
            this.iconLine7.Location = new System.Drawing.Point(2, 106);
            this.iconLine7.Name = "iconLine7";
            this.iconLine7.Size = new System.Drawing.Size(52, 12);
            this.iconLine7.TabIndex = 26;
            this.iconLine7.Value = ((byte)(0));
            // 
            // lblTitle
            // 
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(0, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(60, 20);
            this.lblTitle.TabIndex = 27;
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // IconComplete
            // 
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.iconLine7);
            this.Controls.Add(this.iconLine0);
            this.Controls.Add(this.iconLine6);
            this.Controls.Add(this.iconLine5);
            this.Controls.Add(this.iconLine4);
            this.Controls.Add(this.iconLine3);
            this.Controls.Add(this.iconLine2);
            this.Controls.Add(this.iconLine1);
            this.Name = "IconComplete";
            this.Size = new System.Drawing.Size(60, 120);
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Get or sets the bytes contained in the editor
        /// </summary>
        public byte[] Value
        {
            get
            {
                byte[] returnVal = new byte[8];
                foreach (Control ctl in this.Controls)
                {
                    if (ctl is IconLine)
                    {
                        // The index is the ninth character of the row's name, so "iconLine3" gives
                        // slot 3. This depends on the names set in InitializeComponent. The label
                        // is skipped because it is not an IconLine.
                        int val = Convert.ToInt32(ctl.Name.Substring(8, 1));
                        returnVal[val] = ((IconLine)ctl).Value;
                    }
                
                }
                return returnVal;
            }
            set
            {
                // One byte per row is needed, so a wrong length is rejected before any row
                // changes.
                if (value.Length != 8)
                    throw new ArgumentException("Value must contain 8 elements", "Value");
                foreach (Control ctl in this.Controls)
                {
                    if (ctl is IconLine)
                    {
                        int val = Convert.ToInt32(ctl.Name.Substring(8, 1));
                        ((IconLine)ctl).Value = value[val];
                    }

                }
            }
        }

        /// <summary>
        /// Get or sets the title of the icon
        /// </summary>
        public string Title
        {
            get { return lblTitle.Text; }
            set { lblTitle.Text = value; }
        }
    }
}
