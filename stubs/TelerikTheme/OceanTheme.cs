// Stand-in theme for the control library: creating it registers a theme that gives forms blue-grey colours.
using System.Drawing;

namespace Telerik.WinControls.Themes
{
    public class OceanTheme : Theme
    {
        public OceanTheme() : base("Ocean", Color.FromArgb(214, 228, 238), Color.FromArgb(16, 38, 58))
        {
            ThemeResolutionService.RegisterTheme(this);
        }
    }
}
