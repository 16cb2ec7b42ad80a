namespace TaltaTec
{
    using Telerik.WinControls.UI;

    partial class TmsConfigurationForm
    {
        /// <summary>Required designer variable.</summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>Clean up any resources being used.</summary>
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
            this.nameLabel = new Telerik.WinControls.UI.RadLabel();
            this.nameTextBox = new Telerik.WinControls.UI.RadTextBox();
            this.locationLabel = new Telerik.WinControls.UI.RadLabel();
            this.locationTextBox = new Telerik.WinControls.UI.RadTextBox();
            this.clockLabel = new Telerik.WinControls.UI.RadLabel();
            this.timeLabel = new Telerik.WinControls.UI.RadLabel();
            this.uploadButton = new Telerik.WinControls.UI.RadButton();
            this.cancelButton = new Telerik.WinControls.UI.RadButton();
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            this.nameLabel.Location = new System.Drawing.Point(12, 12);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Text = "Name";
            // 
            // nameTextBox
            // 
            this.nameTextBox.Location = new System.Drawing.Point(12, 32);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(360, 20);
            this.nameTextBox.TabIndex = 0;
            // 
            // locationLabel
            // 
            this.locationLabel.Location = new System.Drawing.Point(12, 62);
            this.locationLabel.Name = "locationLabel";
            this.locationLabel.Text = "Location";
            // 
            // locationTextBox
            // 
            this.locationTextBox.Location = new System.Drawing.Point(12, 82);
            this.locationTextBox.Name = "locationTextBox";
            this.locationTextBox.Size = new System.Drawing.Size(360, 20);
            this.locationTextBox.TabIndex = 1;
            // 
            // clockLabel
            // 
            this.clockLabel.Location = new System.Drawing.Point(12, 112);
            this.clockLabel.Name = "clockLabel";
            this.clockLabel.Text = "Recorder clock";
            // 
            // timeLabel
            // 
            this.timeLabel.Location = new System.Drawing.Point(130, 112);
            this.timeLabel.Name = "timeLabel";
            // 
            // uploadButton
            // 
            this.uploadButton.Location = new System.Drawing.Point(172, 142);
            this.uploadButton.Name = "uploadButton";
            this.uploadButton.Size = new System.Drawing.Size(96, 24);
            this.uploadButton.TabIndex = 2;
            this.uploadButton.Text = "Upload";
            this.uploadButton.Click += new System.EventHandler(this.uploadButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(276, 142);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(96, 24);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            // 
            // TmsConfigurationForm
            // 
            this.AcceptButton = this.uploadButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(384, 178);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.locationLabel);
            this.Controls.Add(this.locationTextBox);
            this.Controls.Add(this.clockLabel);
            this.Controls.Add(this.timeLabel);
            this.Controls.Add(this.uploadButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TmsConfigurationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "TMS Recorder Configuration";
            this.Load += new System.EventHandler(this.TmsConfigurationForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private RadLabel nameLabel;
        private RadTextBox nameTextBox;
        private RadLabel locationLabel;
        private RadTextBox locationTextBox;
        private RadLabel clockLabel;
        private RadLabel timeLabel;
        private RadButton uploadButton;
        private RadButton cancelButton;
    }
}
