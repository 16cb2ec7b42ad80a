using TaltaTec.Properties;
using Telerik.WinControls.UI;
using TaltaTec.Common;
using Telerik.WinControls.UI.Docking;
using Telerik.WinControls.UI.Data;

namespace TaltaTec
{
    partial class RecorderConfigurationForm
    {
        /// <summary>Required designer variable.</summary>
        private System.ComponentModel.IContainer components;

        /// <summary>Clean up any resources being used.</summary>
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
        /// <summary>        Required method for Designer support - do not modify        the contents of this method with the code editor.        </summary>
        private void InitializeComponent()
        {
            this.LogIntervalGroupBox = new Telerik.WinControls.UI.RadGroupBox();
            this.LogIntervalTrackLabel = new Telerik.WinControls.UI.RadLabel();
            this.LogIntervalTrackBar = new Telerik.WinControls.UI.RadTrackBar();
            this.SampleIntervalGroupBox = new Telerik.WinControls.UI.RadGroupBox();
            this.SampleIntervalTrackLabel = new Telerik.WinControls.UI.RadLabel();
            this.SampleIntervalTrackBar = new Telerik.WinControls.UI.RadTrackBar();
            this.SerialNumberLabelTitle = new Telerik.WinControls.UI.RadLabel();
            this.FirmwareVersionStringLabelTitle = new Telerik.WinControls.UI.RadLabel();
            this.uploadButton = new Telerik.WinControls.UI.RadButton();
            this.CancelButtonControl = new Telerik.WinControls.UI.RadButton();
            this.nameTextBox = new Telerik.WinControls.UI.RadTextBox();
            this.DescriptionTextBox = new Telerik.WinControls.UI.RadTextBox();
            this.DeviceInfoGroupBox = new Telerik.WinControls.UI.RadGroupBox();
            this.FirmwareVersionStringLabel = new Telerik.WinControls.UI.RadLabel();
            this.SerialNumberLabel = new Telerik.WinControls.UI.RadLabel();
            this.eraseDataCheckBox = new Telerik.WinControls.UI.RadCheckBox();
            this.object_3f57a3f9_c258_461c_bfc0_887da95ad5b7 = new Telerik.WinControls.RootRadElement();
            Telerik.WinControls.UI.RadLabel radLabel1 = new Telerik.WinControls.UI.RadLabel();
            Telerik.WinControls.UI.RadLabel radLabel2 = new Telerik.WinControls.UI.RadLabel();
            ((System.ComponentModel.ISupportInitialize)(radLabel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(radLabel2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LogIntervalGroupBox)).BeginInit();
            this.LogIntervalGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LogIntervalTrackLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LogIntervalTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SampleIntervalGroupBox)).BeginInit();
            this.SampleIntervalGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SampleIntervalTrackLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SampleIntervalTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SerialNumberLabelTitle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FirmwareVersionStringLabelTitle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uploadButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CancelButtonControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nameTextBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DescriptionTextBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DeviceInfoGroupBox)).BeginInit();
            this.DeviceInfoGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.FirmwareVersionStringLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SerialNumberLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.eraseDataCheckBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // radLabel1
            // 
            radLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            radLabel1.Location = new System.Drawing.Point(15, 79);
            radLabel1.Name = "radLabel1";
            // 
            // 
            // 
            radLabel1.RootElement.StretchVertically = false;
            radLabel1.Size = new System.Drawing.Size(116, 18);
            radLabel1.TabIndex = 4;
            radLabel1.Text = "Name (16 Characters):";
            // 
            // radLabel2
            // 
            radLabel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            radLabel2.Location = new System.Drawing.Point(15, 124);
            radLabel2.Name = "radLabel2";
            // 
            // 
            // 
            radLabel2.RootElement.StretchVertically = false;
            radLabel2.Size = new System.Drawing.Size(141, 18);
            radLabel2.TabIndex = 5;
            radLabel2.Text = "Description (46 Characters)";
            // 
            // LogIntervalGroupBox
            // 
            this.LogIntervalGroupBox.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this.LogIntervalGroupBox.AutoSize = true;
            this.LogIntervalGroupBox.Controls.Add(this.LogIntervalTrackLabel);
            this.LogIntervalGroupBox.Controls.Add(this.LogIntervalTrackBar);
            this.LogIntervalGroupBox.HeaderText = "Log Interval";
            this.LogIntervalGroupBox.Location = new System.Drawing.Point(12, 202);
            this.LogIntervalGroupBox.Name = "LogIntervalGroupBox";
            this.LogIntervalGroupBox.Padding = new System.Windows.Forms.Padding(10);
            // 
            // 
            // 
            this.LogIntervalGroupBox.RootElement.ApplyShapeToControl = true;
            this.LogIntervalGroupBox.Size = new System.Drawing.Size(535, 117);
            this.LogIntervalGroupBox.TabIndex = 6;
            this.LogIntervalGroupBox.Text = "Log Interval";
            // 
            // LogIntervalTrackLabel
            // 
            this.LogIntervalTrackLabel.AutoSize = false;
            this.LogIntervalTrackLabel.Location = new System.Drawing.Point(15, 79);
            this.LogIntervalTrackLabel.Name = "LogIntervalTrackLabel";
            // 
            // 
            // 
            this.LogIntervalTrackLabel.RootElement.StretchVertically = false;
            this.LogIntervalTrackLabel.Size = new System.Drawing.Size(432, 18);
            this.LogIntervalTrackLabel.TabIndex = 3;
            this.LogIntervalTrackLabel.Text = "0 Seconds";
            this.LogIntervalTrackLabel.TextWrap = false;
            // 
            // LogIntervalTrackBar
            // 
            this.LogIntervalTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.LogIntervalTrackBar.LargeChange = 1;
            this.LogIntervalTrackBar.LargeTickFrequency = 12;
            this.LogIntervalTrackBar.Location = new System.Drawing.Point(23, 28);
            this.LogIntervalTrackBar.Maximum = 24f;
            this.LogIntervalTrackBar.Name = "LogIntervalTrackBar";
            // 
            // 
            // 
            this.LogIntervalTrackBar.RootElement.AccessibleDescription = "LogIntervalTrackBar";
            this.LogIntervalTrackBar.RootElement.StretchHorizontally = true;
            this.LogIntervalTrackBar.RootElement.StretchVertically = true;
            this.LogIntervalTrackBar.Size = new System.Drawing.Size(492, 37);
            this.LogIntervalTrackBar.TabIndex = 2;
            this.LogIntervalTrackBar.Text = "LogIntervalTrackBar";
            // 
            // 
            // 
            this.LogIntervalTrackBar.TrackBarElement.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.LogIntervalTrackBar.TrackBarElement.Maximum = 24D;
            this.LogIntervalTrackBar.TrackBarElement.Minimum = 0D;
            this.LogIntervalTrackBar.TrackBarElement.Value = 0D;
            // 
            // 
            // 
            this.LogIntervalTrackBar.TrackBarElement.TrackPrimitive.MaxSize = new System.Drawing.Size(0, 8);
            this.LogIntervalTrackBar.ValueChanged += new System.EventHandler(this.LogIntervalTrackBar_ValueChanged);
            // 
            // SampleIntervalGroupBox
            // 
            this.SampleIntervalGroupBox.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this.SampleIntervalGroupBox.AutoSize = true;
            this.SampleIntervalGroupBox.Controls.Add(this.SampleIntervalTrackLabel);
            this.SampleIntervalGroupBox.Controls.Add(this.SampleIntervalTrackBar);
            this.SampleIntervalGroupBox.HeaderText = "Sample Interval";
            this.SampleIntervalGroupBox.Location = new System.Drawing.Point(12, 325);
            this.SampleIntervalGroupBox.Name = "SampleIntervalGroupBox";
            this.SampleIntervalGroupBox.Padding = new System.Windows.Forms.Padding(10);
            // 
            // 
            // 
            this.SampleIntervalGroupBox.RootElement.ApplyShapeToControl = true;
            this.SampleIntervalGroupBox.Size = new System.Drawing.Size(535, 117);
            this.SampleIntervalGroupBox.TabIndex = 7;
            this.SampleIntervalGroupBox.Text = "Sample Interval";
            // 
            // SampleIntervalTrackLabel
            // 
            this.SampleIntervalTrackLabel.AutoSize = false;
            this.SampleIntervalTrackLabel.Location = new System.Drawing.Point(15, 79);
            this.SampleIntervalTrackLabel.Name = "SampleIntervalTrackLabel";
            // 
            // 
            // 
            this.SampleIntervalTrackLabel.RootElement.StretchVertically = false;
            this.SampleIntervalTrackLabel.Size = new System.Drawing.Size(432, 18);
            this.SampleIntervalTrackLabel.TabIndex = 3;
            this.SampleIntervalTrackLabel.Text = "0 Seconds";
            this.SampleIntervalTrackLabel.TextWrap = false;
            // 
            // SampleIntervalTrackBar
            // 
            this.SampleIntervalTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.SampleIntervalTrackBar.LargeChange = 1;
            this.SampleIntervalTrackBar.LargeTickFrequency = 12;
            this.SampleIntervalTrackBar.Location = new System.Drawing.Point(23, 28);
            this.SampleIntervalTrackBar.Maximum = 24f;
            this.SampleIntervalTrackBar.Name = "SampleIntervalTrackBar";
            // 
            // 
            // 
            this.SampleIntervalTrackBar.RootElement.AccessibleDescription = "LogIntervalTrackBar";
            this.SampleIntervalTrackBar.RootElement.StretchHorizontally = true;
            this.SampleIntervalTrackBar.RootElement.StretchVertically = true;
            this.SampleIntervalTrackBar.Size = new System.Drawing.Size(492, 37);
            this.SampleIntervalTrackBar.TabIndex = 2;
            this.SampleIntervalTrackBar.Text = "radTrackBar1";
            // 
            // 
            // 
            this.SampleIntervalTrackBar.TrackBarElement.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.SampleIntervalTrackBar.TrackBarElement.Maximum = 24D;
            this.SampleIntervalTrackBar.TrackBarElement.Minimum = 0D;
            this.SampleIntervalTrackBar.TrackBarElement.Value = 0D;
            // 
            // 
            // 
            this.SampleIntervalTrackBar.TrackBarElement.TrackPrimitive.MaxSize = new System.Drawing.Size(0, 8);
            this.SampleIntervalTrackBar.ValueChanged += new System.EventHandler(this.SampleIntervalTrackBar_ValueChanged);
            // 
            // SerialNumberLabelTitle
            // 
            this.SerialNumberLabelTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.SerialNumberLabelTitle.Location = new System.Drawing.Point(14, 23);
            this.SerialNumberLabelTitle.Name = "SerialNumberLabelTitle";
            // 
            // 
            // 
            this.SerialNumberLabelTitle.RootElement.StretchVertically = false;
            this.SerialNumberLabelTitle.Size = new System.Drawing.Size(80, 18);
            this.SerialNumberLabelTitle.TabIndex = 6;
            this.SerialNumberLabelTitle.Text = "Serial Number:";
            // 
            // FirmwareVersionStringLabelTitle
            // 
            this.FirmwareVersionStringLabelTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.FirmwareVersionStringLabelTitle.Location = new System.Drawing.Point(15, 46);
            this.FirmwareVersionStringLabelTitle.Name = "FirmwareVersionStringLabelTitle";
            // 
            // 
            // 
            this.FirmwareVersionStringLabelTitle.RootElement.StretchVertically = false;
            this.FirmwareVersionStringLabelTitle.Size = new System.Drawing.Size(54, 18);
            this.FirmwareVersionStringLabelTitle.TabIndex = 7;
            this.FirmwareVersionStringLabelTitle.Text = "Firmware:";
            // 
            // uploadButton
            // 
            this.uploadButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.uploadButton.Location = new System.Drawing.Point(437, 511);
            this.uploadButton.Name = "uploadButton";
            // 
            // 
            // 
            this.uploadButton.RootElement.StretchVertically = false;
            this.uploadButton.Size = new System.Drawing.Size(110, 24);
            this.uploadButton.TabIndex = 0;
            this.uploadButton.Text = "Upload";
            this.uploadButton.Click += new System.EventHandler(this.uploadButton_Click);
            // 
            // CancelButtonControl
            // 
            this.CancelButtonControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.CancelButtonControl.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButtonControl.Location = new System.Drawing.Point(12, 511);
            this.CancelButtonControl.Name = "CancelButtonControl";
            // 
            // 
            // 
            this.CancelButtonControl.RootElement.StretchVertically = false;
            this.CancelButtonControl.Size = new System.Drawing.Size(110, 24);
            this.CancelButtonControl.TabIndex = 1;
            this.CancelButtonControl.Text = "Cancel";
            // 
            // nameTextBox
            // 
            this.nameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.nameTextBox.Location = new System.Drawing.Point(15, 99);
            this.nameTextBox.MaxLength = 16;
            this.nameTextBox.Name = "nameTextBox";
            // 
            // 
            // 
            this.nameTextBox.RootElement.StretchVertically = false;
            this.nameTextBox.Size = new System.Drawing.Size(500, 20);
            this.nameTextBox.TabIndex = 2;
            this.nameTextBox.Text = "XWWWWWWWWWWWWWWX";
            // 
            // DescriptionTextBox
            // 
            this.DescriptionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.DescriptionTextBox.Location = new System.Drawing.Point(15, 144);
            this.DescriptionTextBox.MaxLength = 46;
            this.DescriptionTextBox.Name = "DescriptionTextBox";
            // 
            // 
            // 
            this.DescriptionTextBox.RootElement.StretchVertically = false;
            this.DescriptionTextBox.Size = new System.Drawing.Size(500, 20);
            this.DescriptionTextBox.TabIndex = 3;
            this.DescriptionTextBox.Text = "XLOREM IPSUM DOLOR SIT AMET, CONSECTETUR ADIPX";
            // 
            // DeviceInfoGroupBox
            // 
            this.DeviceInfoGroupBox.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this.DeviceInfoGroupBox.AutoSize = true;
            this.DeviceInfoGroupBox.Controls.Add(this.FirmwareVersionStringLabel);
            this.DeviceInfoGroupBox.Controls.Add(this.FirmwareVersionStringLabelTitle);
            this.DeviceInfoGroupBox.Controls.Add(this.SerialNumberLabel);
            this.DeviceInfoGroupBox.Controls.Add(this.SerialNumberLabelTitle);
            this.DeviceInfoGroupBox.Controls.Add(radLabel1);
            this.DeviceInfoGroupBox.Controls.Add(this.nameTextBox);
            this.DeviceInfoGroupBox.Controls.Add(radLabel2);
            this.DeviceInfoGroupBox.Controls.Add(this.DescriptionTextBox);
            this.DeviceInfoGroupBox.HeaderText = "{0} Information";
            this.DeviceInfoGroupBox.Location = new System.Drawing.Point(12, 12);
            this.DeviceInfoGroupBox.Name = "DeviceInfoGroupBox";
            this.DeviceInfoGroupBox.Padding = new System.Windows.Forms.Padding(10);
            // 
            // 
            // 
            this.DeviceInfoGroupBox.RootElement.ApplyShapeToControl = true;
            this.DeviceInfoGroupBox.Size = new System.Drawing.Size(535, 184);
            this.DeviceInfoGroupBox.TabIndex = 7;
            this.DeviceInfoGroupBox.Text = "{0} Information";
            // 
            // FirmwareVersionStringLabel
            // 
            this.FirmwareVersionStringLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.FirmwareVersionStringLabel.Location = new System.Drawing.Point(106, 46);
            this.FirmwareVersionStringLabel.Name = "FirmwareVersionStringLabel";
            // 
            // 
            // 
            this.FirmwareVersionStringLabel.RootElement.StretchVertically = false;
            this.FirmwareVersionStringLabel.Size = new System.Drawing.Size(135, 18);
            this.FirmwareVersionStringLabel.TabIndex = 9;
            this.FirmwareVersionStringLabel.Text = "910-3.00.0014 1 Feb 2004";
            // 
            // SerialNumberLabel
            // 
            this.SerialNumberLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.SerialNumberLabel.Location = new System.Drawing.Point(106, 23);
            this.SerialNumberLabel.Name = "SerialNumberLabel";
            // 
            // 
            // 
            this.SerialNumberLabel.RootElement.StretchVertically = false;
            this.SerialNumberLabel.Size = new System.Drawing.Size(43, 18);
            this.SerialNumberLabel.TabIndex = 8;
            this.SerialNumberLabel.Text = "217041";
            // 
            // eraseDataCheckBox
            // 
            this.eraseDataCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.eraseDataCheckBox.AutoSize = false;
            this.eraseDataCheckBox.ForeColor = System.Drawing.Color.Red;
            this.eraseDataCheckBox.Location = new System.Drawing.Point(53, 466);
            this.eraseDataCheckBox.Name = "eraseDataCheckBox";
            // 
            // 
            // 
            this.eraseDataCheckBox.RootElement.StretchVertically = false;
            this.eraseDataCheckBox.Size = new System.Drawing.Size(453, 26);
            this.eraseDataCheckBox.TabIndex = 8;
            this.eraseDataCheckBox.Text = "Clear all logged data from your instrument and synchronize logging with the hour" +
    "";
            this.eraseDataCheckBox.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.eraseDataCheckBox.TextWrap = true;
            // 
            // object_3f57a3f9_c258_461c_bfc0_887da95ad5b7
            // 
            this.object_3f57a3f9_c258_461c_bfc0_887da95ad5b7.Name = "object_3f57a3f9_c258_461c_bfc0_887da95ad5b7";
            this.object_3f57a3f9_c258_461c_bfc0_887da95ad5b7.StretchHorizontally = true;
            this.object_3f57a3f9_c258_461c_bfc0_887da95ad5b7.StretchVertically = true;
            this.object_3f57a3f9_c258_461c_bfc0_887da95ad5b7.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            // 
            // RecorderConfigurationForm
            // 
            this.AcceptButton = this.uploadButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.CancelButtonControl;
            this.ClientSize = new System.Drawing.Size(559, 551);
            this.ControlBox = false;
            this.Controls.Add(this.SampleIntervalGroupBox);
            this.Controls.Add(this.eraseDataCheckBox);
            this.Controls.Add(this.DeviceInfoGroupBox);
            this.Controls.Add(this.LogIntervalGroupBox);
            this.Controls.Add(this.CancelButtonControl);
            this.Controls.Add(this.uploadButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RecorderConfigurationForm";
            // 
            // 
            // 
            this.RootElement.ApplyShapeToControl = true;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "{0} Configuration";
            this.Load += new System.EventHandler(this.RecorderConfigurationForm_Load);
            ((System.ComponentModel.ISupportInitialize)(radLabel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(radLabel2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LogIntervalGroupBox)).EndInit();
            this.LogIntervalGroupBox.ResumeLayout(false);
            this.LogIntervalGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LogIntervalTrackLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LogIntervalTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SampleIntervalGroupBox)).EndInit();
            this.SampleIntervalGroupBox.ResumeLayout(false);
            this.SampleIntervalGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SampleIntervalTrackLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SampleIntervalTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SerialNumberLabelTitle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FirmwareVersionStringLabelTitle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uploadButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CancelButtonControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nameTextBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DescriptionTextBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DeviceInfoGroupBox)).EndInit();
            this.DeviceInfoGroupBox.ResumeLayout(false);
            this.DeviceInfoGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.FirmwareVersionStringLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SerialNumberLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.eraseDataCheckBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private RadGroupBox LogIntervalGroupBox;
        private RadLabel LogIntervalTrackLabel;
        private RadTrackBar LogIntervalTrackBar;
        private RadGroupBox SampleIntervalGroupBox;
        private RadLabel SampleIntervalTrackLabel;
        private Telerik.WinControls.RootRadElement object_3f57a3f9_c258_461c_bfc0_887da95ad5b7;
        private RadTrackBar SampleIntervalTrackBar;
        private RadLabel FirmwareVersionStringLabel;
        private RadLabel SerialNumberLabel;
        private RadButton uploadButton;
        private RadButton CancelButtonControl;
        private RadLabel SerialNumberLabelTitle;
        private RadLabel FirmwareVersionStringLabelTitle;
        private RadTextBox nameTextBox;
        private RadTextBox DescriptionTextBox;
        private RadGroupBox DeviceInfoGroupBox;
        private RadCheckBox eraseDataCheckBox;
    }
}
