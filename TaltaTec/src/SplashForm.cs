using System.Drawing;
using System.Windows.Forms;
using TaltaTec.Properties;

namespace TaltaTec
{
    /// <summary>
    /// The window shown while the program starts: the logo and the application name. Plain Windows
    /// Forms, since it shows before the theme is set.
    /// </summary>
    public class SplashForm : Form
    {
        public SplashForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            BackColor = Color.White;
            ClientSize = new Size(360, 140);

            Controls.Add(new PictureBox
            {
                Image = Resources.Common_Logo,
                SizeMode = PictureBoxSizeMode.CenterImage,
                Dock = DockStyle.Fill
            });
            Controls.Add(new Label
            {
                Text = $"{Settings.Default.ApplicationName} {Program.GetCurrentApplicationVersion()}",
                TextAlign = ContentAlignment.MiddleCenter,
                Dock = DockStyle.Bottom,
                Height = 30
            });
        }
    }
}
