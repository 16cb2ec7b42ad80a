/*
 * Shows a fixed error dialog when the program fails while starting. The constructor stores the
 * exception. On Load, the form attaches the runtime download address to the link label and fills a
 * read-only text box with the exception's message, its inner exception's message and its stack
 * trace. When no exception was passed, the More button is hidden instead. Clicking the link opens
 * the address through the shell and then closes the dialog.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows.Forms;

namespace TaltaTec
{
    using System;
    using System.Diagnostics;

    [SuppressMessage("ReSharper", "LocalizableElement")]
    public class CriticalErrorForm : Form
    {
        /// <summary>
        /// Assigned once in the constructor and read only in Load; it may be null.
        /// </summary>
        private readonly Exception criticalErrorException;

        private IContainer components;
        private Button OkButton;
        private LinkLabel installerLinkLabel;
        private Button MoreInfoButton;
        private TextBox ExceptionTextBox;
        private Panel panel1;

        public CriticalErrorForm(Exception ex)
        {
            this.InitializeComponent();
            this.criticalErrorException = ex;
        }

        private void CriticalErrorForm_Load(object sender, EventArgs e)
        {
            var securedLinkLabel = new LinkLabel.Link
            {
                LinkData = "http://www.microsoft.com/en-us/download/details.aspx?id=40784"
            };
            this.installerLinkLabel.Links.Add(securedLinkLabel);

            if (this.criticalErrorException != null)
            {
                var builder = new StringBuilder();
                builder.AppendFormat("Error details:\n{0}", this.criticalErrorException.Message);
                if (this.criticalErrorException.InnerException != null)
                {
                    builder.AppendFormat("\n\nInner exception:\n{0}",
                        this.criticalErrorException.InnerException.Message);
                }
                builder.Append("\n\nStack Trace:\n" + this.criticalErrorException.StackTrace);

                // Every bare "\n" becomes Environment.NewLine because a multiline TextBox needs CR
                // LF to break lines; "a\nb" becomes "a\r\nb" on Windows.
                var textToDisplay = builder.ToString().Replace("\n", Environment.NewLine);
                this.ExceptionTextBox.Text = textToDisplay;
            }
            else
            {
                // With no exception there are no details, so the expand button is removed.
                this.MoreInfoButton.Visible = false;
            }
        }

        private void installerLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Only the link added in Load carries data, so clicks without it skip the launch.
            if (e != null && e.Link != null && e.Link.LinkData != null)
            {
                var linkAddress = e.Link.LinkData as string;
                if (!string.IsNullOrEmpty(linkAddress))
                {
                    Process.Start(linkAddress);
                }
            }
            // Runs whether or not anything was started.
            this.Close();
        }

        private void MoreInfoButton_Click(object sender, EventArgs e)
        {
            // ClientSize is 340x222 while panel1 starts at y=236, so the details lie outside the
            // form; AutoSize grows it to fit, and disabling the button makes the expand one-shot.
            this.MoreInfoButton.Enabled = false;
            this.AutoSize = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The form has no control box, so Exit (both AcceptButton and CancelButton) and the link
        /// are the ways to close it.
        /// </summary>
        private void InitializeComponent()
        {
            this.OkButton = new Button();
            this.installerLinkLabel = new LinkLabel();
            this.MoreInfoButton = new Button();
            this.ExceptionTextBox = new TextBox();
            this.panel1 = new Panel();
            var errorLabel = new Label();
            var contactSupportLabel = new Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // errorLabel
            // 
            errorLabel.Location = new System.Drawing.Point(18, 21);
            errorLabel.Name = "ErrorLabel";
            errorLabel.Size = new System.Drawing.Size(307, 57);
            errorLabel.TabIndex = 1;
            errorLabel.Text = "This program encountered an error while starting. Please ensure that you have installed the Microsoft runtime libraries:";
            // 
            // contactSupportLabel
            // 
            contactSupportLabel.Location = new System.Drawing.Point(18, 116);
            contactSupportLabel.Name = "ContactSupportLabel";
            contactSupportLabel.Size = new System.Drawing.Size(307, 45);
            contactSupportLabel.TabIndex = 6;
            contactSupportLabel.Text = "If you continue to have trouble, please contact your application vendor for support.";
            // 
            // OkButton
            // 
            this.OkButton.DialogResult = DialogResult.Cancel;
            this.OkButton.Location = new System.Drawing.Point(211, 188);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(114, 23);
            this.OkButton.TabIndex = 0;
            this.OkButton.Text = "Exit";
            // 
            // installerLinkLabel
            // 
            this.installerLinkLabel.AutoSize = true;
            this.installerLinkLabel.Location = new System.Drawing.Point(18, 65);
            this.installerLinkLabel.Name = "installerLinkLabel";
            this.installerLinkLabel.Size = new System.Drawing.Size(238, 13);
            this.installerLinkLabel.TabIndex = 2;
            this.installerLinkLabel.TabStop = true;
            this.installerLinkLabel.Text = "Download the Microsoft Redistributable Package";
            this.installerLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.installerLinkLabel_LinkClicked);
            // 
            // MoreInfoButton
            // 
            this.MoreInfoButton.Location = new System.Drawing.Point(18, 187);
            this.MoreInfoButton.Name = "MoreInfoButton";
            this.MoreInfoButton.Size = new System.Drawing.Size(114, 23);
            this.MoreInfoButton.TabIndex = 3;
            this.MoreInfoButton.Text = "More >>";
            this.MoreInfoButton.Click += new EventHandler(this.MoreInfoButton_Click);
            // 
            // ExceptionTextBox
            // 
            this.ExceptionTextBox.Location = new System.Drawing.Point(3, 3);
            this.ExceptionTextBox.Multiline = true;
            this.ExceptionTextBox.Name = "ExceptionTextBox";
            this.ExceptionTextBox.ReadOnly = true;
            this.ExceptionTextBox.ScrollBars = ScrollBars.Both;
            this.ExceptionTextBox.Size = new System.Drawing.Size(307, 207);
            this.ExceptionTextBox.TabIndex = 4;
            this.ExceptionTextBox.WordWrap = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.ExceptionTextBox);
            this.panel1.Location = new System.Drawing.Point(15, 236);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(313, 229);
            this.panel1.TabIndex = 5;
            // 
            // CriticalErrorForm
            // 
            this.AcceptButton = this.OkButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.OkButton;
            this.ClientSize = new System.Drawing.Size(340, 222);
            this.ControlBox = false;
            this.Controls.Add(contactSupportLabel);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.MoreInfoButton);
            this.Controls.Add(this.installerLinkLabel);
            this.Controls.Add(errorLabel);
            this.Controls.Add(this.OkButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "CriticalErrorForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Program Error";
            this.Load += new EventHandler(this.CriticalErrorForm_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
