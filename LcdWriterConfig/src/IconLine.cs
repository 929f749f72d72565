/*
 * Shows one five-pixel row as clickable squares and keeps the row as a bit value. Clicking a
 * square flips its colour, then SumPB rebuilds Value from the black squares. Setting Value
 * repaints every square through SetValue.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Timers;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Runtime.Serialization.Formatters.Binary;

namespace LcdWriterConfig {
  public class IconLine : System.Windows.Forms.UserControl {
    private System.Windows.Forms.PictureBox pb16;
    private System.Windows.Forms.PictureBox pb08;
    private System.Windows.Forms.PictureBox pb04;
    private System.Windows.Forms.PictureBox pb02;
    private System.Windows.Forms.PictureBox pb01;

    private byte lineValue;

    public byte Value {
      get {
        return lineValue;
      }
      set {
        lineValue = value;
        SetValue();
      }
    }

    public void SetValue() {
      int i, k;
      foreach (Control c in Controls) {
        if (c is PictureBox) {
          // Each square's weight comes from the two digits after "pb" in its name, so pb16 weighs
          // 16 and pb01 weighs 1. Renaming a square changes its bit.
          i = Convert.ToInt32(c.Name.Substring(2, 2));
          k = i & Value;
          // A square is black only when every bit of its weight is set in Value. Bits above 16,
          // such as 32, stay in lineValue but no square shows them.
          if (k == i) {
            c.BackColor = Color.Black;
          } else {
            c.BackColor = Color.White;
          }
        }
      }
    }

    private System.ComponentModel.Container components = null;

    public IconLine() {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      this.pb16 = new System.Windows.Forms.PictureBox();
      this.pb08 = new System.Windows.Forms.PictureBox();
      this.pb04 = new System.Windows.Forms.PictureBox();
      this.pb02 = new System.Windows.Forms.PictureBox();
      this.pb01 = new System.Windows.Forms.PictureBox();
      this.SuspendLayout();
      // 
      // pb16
      // 
      this.pb16.BackColor = System.Drawing.Color.White;
      this.pb16.Location = new System.Drawing.Point(2, 2);
      this.pb16.Name = "pb16";
      this.pb16.Size = new System.Drawing.Size(8, 8);
      this.pb16.TabIndex = 4;
      this.pb16.TabStop = false;
      this.pb16.Click += new System.EventHandler(this.pbPix_Click);
      // 
      // pb08
      // 
      this.pb08.BackColor = System.Drawing.Color.White;
      this.pb08.Location = new System.Drawing.Point(12, 2);
      this.pb08.Name = "pb08";
      this.pb08.Size = new System.Drawing.Size(8, 8);
      this.pb08.TabIndex = 5;
      this.pb08.TabStop = false;
      this.pb08.Click += new System.EventHandler(this.pbPix_Click);
      // 
      // pb04
      // 
      this.pb04.BackColor = System.Drawing.Color.White;
      this.pb04.Location = new System.Drawing.Point(22, 2);
      this.pb04.Name = "pb04";
      this.pb04.Size = new System.Drawing.Size(8, 8);
      this.pb04.TabIndex = 6;
      this.pb04.TabStop = false;
      this.pb04.Click += new System.EventHandler(this.pbPix_Click);
      // 
      // pb02
      // 
      this.pb02.BackColor = System.Drawing.Color.White;
      this.pb02.Location = new System.Drawing.Point(32, 2);
      this.pb02.Name = "pb02";
      this.pb02.Size = new System.Drawing.Size(8, 8);
      this.pb02.TabIndex = 7;
      this.pb02.TabStop = false;
      this.pb02.Click += new System.EventHandler(this.pbPix_Click);
      // 
      // pb01
      // 
      this.pb01.BackColor = System.Drawing.Color.White;
      this.pb01.Location = new System.Drawing.Point(42, 2);
      this.pb01.Name = "pb01";
      this.pb01.Size = new System.Drawing.Size(8, 8);
      this.pb01.TabIndex = 8;
      this.pb01.TabStop = false;
      this.pb01.Click += new System.EventHandler(this.pbPix_Click);
      // 
      // IconLine
      // 
      this.Controls.Add(this.pb01);
      this.Controls.Add(this.pb02);
      this.Controls.Add(this.pb04);
      this.Controls.Add(this.pb08);
      this.Controls.Add(this.pb16);
      this.Name = "IconLine";
      this.Size = new System.Drawing.Size(52, 12);
      this.ResumeLayout(false);
    }


    private void SumPB() {
      int x = 0;
      int i;
      foreach (Control c in Controls) {
        if (c is PictureBox) {
          i = Convert.ToInt32(c.Name.Substring(2, 2));
          if (c.BackColor == Color.Black) {
            x = x + i;
          }
        }
      }
      // Five squares sum to at most 31, so the byte conversion cannot overflow. For example, pb16
      // and pb01 black gives 17. Assigning Value then repaints all squares from it.
      Value = Convert.ToByte(x);
    }

    private void pbPix_Click(object sender, System.EventArgs e) {
      PictureBox p = (PictureBox)sender;
      if (p.BackColor == Color.Black) {
        p.BackColor = Color.White;
      } else {
        p.BackColor = Color.Black;
      }
      // Summing runs after the toggle, so this click's square is already counted.
      SumPB();
    }


  }
}
