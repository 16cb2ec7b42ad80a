/*
 * Shows a top-most dialog reporting where data was saved, with the file path as a clickable link.
 * The constructor rejects an empty path or a file that does not exist, then shows the path. On
 * Load, the path becomes an absolute URI stored as the link's data. Clicking the link hides the
 * dialog, opens the file through the shell and closes. Losing focus pulls the form back in front.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using JetBrains.Annotations;
using Telerik.WinControls.UI;

namespace TaltaTec
{
    public class FileSaveResultsForm : RadForm
    {
        private readonly string _filePath;

        private IContainer components;
        private RadButton OkButton;
        private RadLabel radLabel1;
        private LinkLabel FilePathLinkLabel;

        public FileSaveResultsForm([NotNull] string filePath)
        {
            // Null and empty both raise ArgumentNullException.
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException("filePath");
            }
            if (!File.Exists(filePath))
            {
                throw new TaltaTecException("filePath doesn't exist");
            }
            // The checks run before any control is created, so a bad path never builds the form.
            this.InitializeComponent();
            _filePath = filePath;
            this.FilePathLinkLabel.Text = filePath;
        }

        private void FilePathLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Any missing piece yields null, which skips the launch and only closes.
            var linkAddress = e?.Link?.LinkData as string;
            if (!string.IsNullOrEmpty(linkAddress))
            {
                // Hiding first keeps the top-most dialog from covering the program that opens the
                // file.
                this.Hide();
                Process.Start(linkAddress);
            }
            this.Close();
        }

        private void FileSaveResultsForm_Load(object sender, EventArgs e)
        {
            var uri = new Uri(_filePath, UriKind.RelativeOrAbsolute);
            var securedLinkLabel = new LinkLabel.Link
            {
                LinkData = uri.AbsoluteUri
            };
            this.FilePathLinkLabel.Links.Add(securedLinkLabel);
        }

        private void FileSaveResultsForm_Deactivate(object sender, EventArgs e)
        {
            // Together with TopMost, this returns the dialog to the front whenever another window
            // takes focus.
            this.BringToFront();
            this.Activate();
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
        /// The link label's text set here is replaced by the constructor with the real path.
        /// </summary>
        private void InitializeComponent()
        {
            this.OkButton = new RadButton();
            this.radLabel1 = new RadLabel();
            this.FilePathLinkLabel = new LinkLabel();
            ((ISupportInitialize)this.OkButton).BeginInit();
            ((ISupportInitialize)this.radLabel1).BeginInit();
            ((ISupportInitialize)this).BeginInit();
            this.SuspendLayout();
            // 
            // OkButton
            // 
            this.OkButton.DialogResult = DialogResult.Cancel;
            this.OkButton.Location = new System.Drawing.Point(263, 122);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(110, 24);
            this.OkButton.TabIndex = 0;
            this.OkButton.Text = "OK";
            // 
            // radLabel1
            // 
            this.radLabel1.Location = new System.Drawing.Point(15, 24);
            this.radLabel1.Name = "radLabel1";
            this.radLabel1.Size = new System.Drawing.Size(180, 18);
            this.radLabel1.TabIndex = 1;
            this.radLabel1.Text = "The data was successfully saved to:";
            // 
            // FilePathLinkLabel
            // 
            this.FilePathLinkLabel.Location = new System.Drawing.Point(16, 52);
            this.FilePathLinkLabel.Name = "FilePathLinkLabel";
            this.FilePathLinkLabel.Size = new System.Drawing.Size(357, 58);
            this.FilePathLinkLabel.TabIndex = 2;
            this.FilePathLinkLabel.TabStop = true;
            this.FilePathLinkLabel.Text = "C:\\Users\\jdoe\\Documents\\TaltaTec Files\\TaltaTec Readings - SiteAlpha - Wednesday, March 12, 2014.xlsx";
            this.FilePathLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.FilePathLinkLabel_LinkClicked);
            // 
            // FileSaveResultsForm
            // 
            this.AcceptButton = this.OkButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.OkButton;
            this.ClientSize = new System.Drawing.Size(389, 162);
            this.Controls.Add(this.FilePathLinkLabel);
            this.Controls.Add(this.radLabel1);
            this.Controls.Add(this.OkButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FileSaveResultsForm";
            this.RootElement.ApplyShapeToControl = true;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "TaltaTec File Saved";
            this.TopMost = true;
            this.Deactivate += new EventHandler(this.FileSaveResultsForm_Deactivate);
            this.Load += new EventHandler(this.FileSaveResultsForm_Load);
            ((ISupportInitialize)this.OkButton).EndInit();
            ((ISupportInitialize)this.radLabel1).EndInit();
            ((ISupportInitialize)this).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
