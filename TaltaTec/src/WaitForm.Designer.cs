using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace TaltaTec
{
    partial class WaitForm
    {
        private void InitializeComponent()
        {
            this.radPanel1 = new RadPanel();
            this.logoPictureBox = new PictureBox();
            this.WaitingBar = new RadWaitingBar();
            this.CloseBoxLabel = new RadLabel();
            ((ISupportInitialize)(this.radPanel1)).BeginInit();
            this.radPanel1.SuspendLayout();
            ((ISupportInitialize)(this.logoPictureBox)).BeginInit();
            ((ISupportInitialize)(this.WaitingBar)).BeginInit();
            ((ISupportInitialize)(this.CloseBoxLabel)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // radPanel1
            // 
            this.radPanel1.Controls.Add(this.CloseBoxLabel);
            this.radPanel1.Controls.Add(this.WaitingBar);
            this.radPanel1.Controls.Add(this.logoPictureBox);
            this.radPanel1.Dock = DockStyle.Fill;
            this.radPanel1.Location = new Point(0, 0);
            this.radPanel1.Name = "radPanel1";
            this.radPanel1.Size = new Size(420, 110);
            this.radPanel1.TabIndex = 0;
            // 
            // logoPictureBox
            // 
            this.logoPictureBox.Image = global::TaltaTec.Properties.Resources.Common_Logo;
            this.logoPictureBox.Location = new Point(12, 8);
            this.logoPictureBox.Name = "logoPictureBox";
            this.logoPictureBox.Size = new Size(200, 60);
            this.logoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.logoPictureBox.TabIndex = 0;
            this.logoPictureBox.TabStop = false;
            // 
            // WaitingBar
            // 
            this.WaitingBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.WaitingBar.Location = new Point(12, 74);
            this.WaitingBar.Name = "WaitingBar";
            this.WaitingBar.ShowText = true;
            this.WaitingBar.Size = new Size(396, 26);
            this.WaitingBar.TabIndex = 1;
            this.WaitingBar.Text = "Working";
            // 
            // CloseBoxLabel
            // 
            this.CloseBoxLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.CloseBoxLabel.Location = new Point(380, 8);
            this.CloseBoxLabel.Name = "CloseBoxLabel";
            this.CloseBoxLabel.Size = new Size(28, 18);
            this.CloseBoxLabel.TabIndex = 2;
            this.CloseBoxLabel.Text = "Close";
            this.CloseBoxLabel.Click += new EventHandler(this.CloseBoxLabel_Click);
            // 
            // WaitForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(420, 110);
            this.ControlBox = false;
            this.Controls.Add(this.radPanel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MinimumSize = new Size(420, 140);
            this.Name = "WaitForm";
            this.ShowInTaskbar = false;
            this.Text = "Please wait";
            this.Load += new EventHandler(this.WaitForm_Load);
            this.VisibleChanged += new EventHandler(this.WaitForm_VisibleChanged);
            ((ISupportInitialize)(this.radPanel1)).EndInit();
            this.radPanel1.ResumeLayout(false);
            ((ISupportInitialize)(this.logoPictureBox)).EndInit();
            ((ISupportInitialize)(this.WaitingBar)).EndInit();
            ((ISupportInitialize)(this.CloseBoxLabel)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
