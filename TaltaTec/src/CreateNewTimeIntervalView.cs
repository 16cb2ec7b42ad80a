/*
 * A modal dialog that asks for a new interval as a multiple of a base interval in seconds. The
 * constructor stores the base, and Load sets the default multiple. Moving the track bar, clicking
 * a preset link or pressing OK each recompute the product into NewTimeIntervalInSeconds. OK and
 * the presets close the form with an OK result, and Cancel closes it with a Cancel result.
 */
using System;
using System.ComponentModel;
using TaltaTec.Properties;
using Telerik.WinControls.UI;
namespace TaltaTec
{
    using System.Windows.Forms;

    /// <summary>
    /// Dialog that turns the current interval into a longer one: the track bar picks a multiple
    /// from 2 to 12, and NewTimeIntervalInSeconds holds the resulting interval in seconds.
    /// </summary>
    public class CreateNewTimeIntervalView : RadForm
    {
        /// <summary>
        /// Starting multiple applied on Load; it lies inside the track bar's range of 2 to 12.
        /// </summary>
        private const int DefaultTimeIntervalMultiple = 2;
        /// <summary>
        /// Base interval in whole seconds, set once by a constructor; every result is this value
        /// times the track bar value.
        /// </summary>
        private readonly int currentTimeIntervalInSeconds;

        private IContainer components;
        private RadGroupBox LogIntervalGroupBox;
        private RadLabel LogIntervalTrackLabel;
        private RadTrackBar LogIntervalTrackBar;
        private LinkLabel linkLabel1;
        private LinkLabel linkLabel2;
        private LinkLabel linkLabel3;
        private RadButton okButton;
        private RadButton cancelButton;

        /// <summary>
        /// Holds multiple × base, for example 4 × 60 s = 240.
        /// </summary>
        public int NewTimeIntervalInSeconds { get; private set; }

        public CreateNewTimeIntervalView(TimeSpan currentTimeInterval)
        {
            this.InitializeComponent();
            // TotalSeconds is truncated to whole seconds.
            this.currentTimeIntervalInSeconds = (int)currentTimeInterval.TotalSeconds;
        }

        public CreateNewTimeIntervalView(int currentTimeIntervalInSeconds)
        {
            // A zero or negative interval is rejected before any control is built.
            if (currentTimeIntervalInSeconds <= 0)
            {
                throw new ArgumentNullException("currentTimeIntervalInSeconds");
            }
            this.InitializeComponent();
            this.currentTimeIntervalInSeconds = currentTimeIntervalInSeconds;
        }

        private void CreateNewTimeIntervalView_Load(object sender, EventArgs e)
        {
            // The designer already sets 2, so ValueChanged may not fire here; the explicit call
            // makes sure the label and result are filled in.
            this.LogIntervalTrackBar.Value = DefaultTimeIntervalMultiple;
            SetTrackBarLabel();
        }

        private void SetTrackBarLabel()
        {
            this.NewTimeIntervalInSeconds = (int)this.LogIntervalTrackBar.Value * this.currentTimeIntervalInSeconds;
            // Integer division drops leftover seconds. A multiple of 2 on a 45 s interval gives 90
            // s, which shows as 1 minute.
            var timeDisplayInMinutes = this.NewTimeIntervalInSeconds / 60;
            // The singular resource is used only for exactly one whole minute, so 2 × 20 s = 40 s
            // shows 0 with the plural text.
            var minutesLabel = timeDisplayInMinutes == 1 ? Resources.RecorderConfigurationForm__0__minute : Resources.RecorderConfigurationForm__0__minutes;
            this.LogIntervalTrackLabel.Text = string.Format(minutesLabel, timeDisplayInMinutes);
        }

        private void LogIntervalTrackBar_ValueChanged(object sender, EventArgs e)
        {
            this.SetTrackBarLabel();
        }

        private void preset_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var linkLabel = sender as LinkLabel;
            if (linkLabel != null && linkLabel.Tag is string)
            {
                // Tag holds the multiple, not minutes. The link texts match the result only for a
                // 300 s interval: 3 × 300 s = 900 s = 15 minutes.
                var valueFromTag = int.Parse(linkLabel.Tag as string);
                // Tags 3, 6 and 12 fall inside the 2 to 12 range. If the value changes,
                // ValueChanged may already recompute the result, which the next two lines repeat.
                this.LogIntervalTrackBar.Value = valueFromTag;
                this.SetTrackBarLabel();
                this.NewTimeIntervalInSeconds = (int)this.LogIntervalTrackBar.Value * this.currentTimeIntervalInSeconds;
                // A preset accepts and closes the dialog at once, without waiting for the OK
                // button.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Recomputed so the result matches the final slider position. The OK result itself
            // comes from the button's DialogResult.
            this.NewTimeIntervalInSeconds = (int)this.LogIntervalTrackBar.Value * this.currentTimeIntervalInSeconds;
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // The Cancel result comes from the button's DialogResult, so this handler only closes
            // the form.
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the designer container if there is one, then lets the base form dispose its
            // controls.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Controls are configured between BeginInit/SuspendLayout and EndInit/ResumeLayout so
        /// their settings apply as one batch before layout. The ValueChanged, LinkClicked, Click
        /// and Load handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.LogIntervalGroupBox = new RadGroupBox();
            this.LogIntervalTrackLabel = new RadLabel();
            this.LogIntervalTrackBar = new RadTrackBar();
            this.linkLabel1 = new LinkLabel();
            this.linkLabel2 = new LinkLabel();
            this.linkLabel3 = new LinkLabel();
            this.okButton = new RadButton();
            this.cancelButton = new RadButton();
            var presetsLabel = new RadLabel();
            var headerLabel = new RadLabel();
            ((ISupportInitialize)presetsLabel).BeginInit();
            ((ISupportInitialize)headerLabel).BeginInit();
            ((ISupportInitialize)this.LogIntervalGroupBox).BeginInit();
            this.LogIntervalGroupBox.SuspendLayout();
            ((ISupportInitialize)this.LogIntervalTrackLabel).BeginInit();
            ((ISupportInitialize)this.LogIntervalTrackBar).BeginInit();
            ((ISupportInitialize)this.okButton).BeginInit();
            ((ISupportInitialize)this.cancelButton).BeginInit();
            ((ISupportInitialize)this).BeginInit();
            this.SuspendLayout();
            // 
            // presetsLabel
            // 
            presetsLabel.Location = new System.Drawing.Point(15, 33);
            presetsLabel.Name = "radLabel1";
            presetsLabel.Size = new System.Drawing.Size(44, 18);
            presetsLabel.TabIndex = 8;
            presetsLabel.Text = "Presets:";
            // 
            // headerLabel
            // 
            headerLabel.Location = new System.Drawing.Point(15, 12);
            headerLabel.Name = "radLabel2";
            headerLabel.Size = new System.Drawing.Size(331, 18);
            headerLabel.TabIndex = 4;
            headerLabel.Text = "Generate a new view of your data using a different time interval...";
            // 
            // LogIntervalGroupBox
            // 
            this.LogIntervalGroupBox.AccessibleRole = AccessibleRole.Grouping;
            this.LogIntervalGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.LogIntervalGroupBox.AutoSize = true;
            this.LogIntervalGroupBox.Controls.Add(this.LogIntervalTrackLabel);
            this.LogIntervalGroupBox.Controls.Add(this.LogIntervalTrackBar);
            this.LogIntervalGroupBox.HeaderText = "New Interval";
            this.LogIntervalGroupBox.Location = new System.Drawing.Point(15, 75);
            this.LogIntervalGroupBox.Name = "LogIntervalGroupBox";
            this.LogIntervalGroupBox.Padding = new Padding(10);
            this.LogIntervalGroupBox.Size = new System.Drawing.Size(469, 117);
            this.LogIntervalGroupBox.TabIndex = 7;
            this.LogIntervalGroupBox.Text = "New Interval";
            // 
            // LogIntervalTrackLabel
            // 
            this.LogIntervalTrackLabel.AutoSize = false;
            this.LogIntervalTrackLabel.Location = new System.Drawing.Point(15, 79);
            this.LogIntervalTrackLabel.Name = "LogIntervalTrackLabel";
            this.LogIntervalTrackLabel.Size = new System.Drawing.Size(432, 18);
            this.LogIntervalTrackLabel.TabIndex = 3;
            this.LogIntervalTrackLabel.Text = "0 Seconds";
            this.LogIntervalTrackLabel.TextWrap = false;
            // 
            // LogIntervalTrackBar
            // 
            this.LogIntervalTrackBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.LogIntervalTrackBar.LargeChange = 1;
            this.LogIntervalTrackBar.LargeTickFrequency = 1;
            this.LogIntervalTrackBar.Location = new System.Drawing.Point(23, 28);
            this.LogIntervalTrackBar.Maximum = 12F;
            this.LogIntervalTrackBar.Minimum = 2F;
            this.LogIntervalTrackBar.Name = "LogIntervalTrackBar";
            this.LogIntervalTrackBar.Size = new System.Drawing.Size(426, 37);
            this.LogIntervalTrackBar.TabIndex = 2;
            this.LogIntervalTrackBar.Text = "LogIntervalTrackBar";
            this.LogIntervalTrackBar.Value = 2F;
            this.LogIntervalTrackBar.ValueChanged += new EventHandler(this.LogIntervalTrackBar_ValueChanged);
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new System.Drawing.Point(12, 51);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(64, 13);
            this.linkLabel1.TabIndex = 9;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Tag = "3";
            this.linkLabel1.Text = "15 Minutes";
            this.linkLabel1.LinkClicked += new LinkLabelLinkClickedEventHandler(this.preset_LinkClicked);
            // 
            // linkLabel2
            // 
            this.linkLabel2.AutoSize = true;
            this.linkLabel2.Location = new System.Drawing.Point(82, 51);
            this.linkLabel2.Name = "linkLabel2";
            this.linkLabel2.Size = new System.Drawing.Size(64, 13);
            this.linkLabel2.TabIndex = 10;
            this.linkLabel2.TabStop = true;
            this.linkLabel2.Tag = "6";
            this.linkLabel2.Text = "30 Minutes";
            this.linkLabel2.LinkClicked += new LinkLabelLinkClickedEventHandler(this.preset_LinkClicked);
            // 
            // linkLabel3
            // 
            this.linkLabel3.AutoSize = true;
            this.linkLabel3.Location = new System.Drawing.Point(152, 51);
            this.linkLabel3.Name = "linkLabel3";
            this.linkLabel3.Size = new System.Drawing.Size(64, 13);
            this.linkLabel3.TabIndex = 11;
            this.linkLabel3.TabStop = true;
            this.linkLabel3.Tag = "12";
            this.linkLabel3.Text = "60 Minutes";
            this.linkLabel3.LinkClicked += new LinkLabelLinkClickedEventHandler(this.preset_LinkClicked);
            // 
            // okButton
            // 
            this.okButton.Anchor = AnchorStyles.None;
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(321, 205);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(163, 30);
            this.okButton.TabIndex = 12;
            this.okButton.Text = "Generate New Data Set...";
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = AnchorStyles.None;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(15, 205);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(163, 30);
            this.cancelButton.TabIndex = 13;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // CreateNewTimeIntervalView
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(500, 250);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(headerLabel);
            this.Controls.Add(this.linkLabel3);
            this.Controls.Add(this.linkLabel2);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(presetsLabel);
            this.Controls.Add(this.LogIntervalGroupBox);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateNewTimeIntervalView";
            this.RootElement.ApplyShapeToControl = true;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "View Different Time Interval...";
            this.Load += new EventHandler(this.CreateNewTimeIntervalView_Load);
            ((ISupportInitialize)presetsLabel).EndInit();
            ((ISupportInitialize)headerLabel).EndInit();
            ((ISupportInitialize)this.LogIntervalGroupBox).EndInit();
            this.LogIntervalGroupBox.ResumeLayout(false);
            this.LogIntervalGroupBox.PerformLayout();
            ((ISupportInitialize)this.LogIntervalTrackLabel).EndInit();
            ((ISupportInitialize)this.LogIntervalTrackBar).EndInit();
            ((ISupportInitialize)this.okButton).EndInit();
            ((ISupportInitialize)this.cancelButton).EndInit();
            ((ISupportInitialize)this).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
