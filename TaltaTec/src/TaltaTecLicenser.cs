using System.Windows.Forms;
using TaltaTec.Properties;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace TaltaTec
{
    /// <summary>
    /// The product's licence check, run at start-up in Steelhead-only mode. No valid licence can
    /// exist on this computer, so the check always tells the user and refuses by throwing, which
    /// ends start-up in Program.Main before the main window shows.
    /// </summary>
    internal static class TaltaTecLicenser
    {
        /// <param name="owner">Not used: start-up gives none, and the message shows on its own.</param>
        public static void Check(IWin32Window owner)
        {
            string message = $"No valid licence for {Settings.Default.ApplicationName} was found on this computer. The program will now close.";
            TaltaTecTrace.TraceError(message);
            RadMessageBox.Show(message, Settings.Default.ApplicationName, MessageBoxButtons.OK, RadMessageIcon.Error);
            throw new TaltaTecException(message);
        }
    }
}
