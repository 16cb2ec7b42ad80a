/*
 * Builds a fixed-size About dialog in code, with no designer file. The title comes from a resource
 * format string filled with the application name setting. The dialog shows a logo, the application
 * name, the build string from Program and an OK button.
 */
using System.Drawing;
using System.Windows.Forms;
using TaltaTec.Properties;
using Telerik.WinControls.UI;

namespace TaltaTec
{
    /// <summary>
    /// The About box: the logo, the application name, its version and build, and an OK button.
    /// </summary>
    public class AboutBoxForm : RadForm
    {
        public AboutBoxForm()
        {
            Text = string.Format(Resources.AboutBoxForm_TitleFormatString, Settings.Default.ApplicationName);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 200);

            var okButton = new RadButton { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(290, 160), Size = new Size(80, 28) };
            Controls.Add(new PictureBox { Image = Resources.Common_Logo, SizeMode = PictureBoxSizeMode.CenterImage, Location = new Point(10, 10), Size = new Size(360, 70) });
            Controls.Add(new RadLabel { Text = Settings.Default.ApplicationName, Location = new Point(10, 90) });
            Controls.Add(new RadLabel { Text = Program.GetCurrentAssemblyBuildString(), Location = new Point(10, 115) });
            Controls.Add(okButton);
            // Because the OK button is both the accept button and the cancel button, Enter and
            // Escape each close the dialog with DialogResult.OK.
            AcceptButton = CancelButton = okButton;
        }
    }
}
