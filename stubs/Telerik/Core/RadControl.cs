// Stand-in for the control library's base control and form, over System.Windows.Forms.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.Primitives;

namespace Telerik.WinControls
{
    /// <summary>Base of the controls that have no nearer WinForms control.</summary>
    public class RadControl : ScrollableControl, ISupportInitialize
    {
        private RootRadElement root;

        public RootRadElement RootElement => root ?? (root = RadControlHelper.CreateRoot(this));
        public RadElement GetChildAt(int index) => RootElement.GetChildAt(index);
        public bool EnableCodedUITests { get; set; }
        public string ThemeName { get; set; }
        public virtual void BeginInit() { }
        public virtual void EndInit() { }
    }

}

namespace Telerik.WinControls.Themes
{
    using System.Drawing;

    /// <summary>A theme that a theme assembly registers: the colours it gives the forms.</summary>
    public class Theme
    {
        public Theme(string name, Color backColor, Color foreColor)
        {
            Name = name;
            BackColor = backColor;
            ForeColor = foreColor;
        }

        public string Name { get; }
        public Color BackColor { get; }
        public Color ForeColor { get; }
    }

}

namespace Telerik.WinControls
{
    using System.Drawing;
    using Telerik.WinControls.Themes;

    public static class ThemeResolutionService
    {
        private static readonly System.Collections.Generic.Dictionary<string, Theme> themes = new System.Collections.Generic.Dictionary<string, Theme>();
        private static string applicationThemeName;

        public static void RegisterTheme(Theme theme) => themes[theme.Name] = theme;

        /// <summary>The theme all forms take; setting it recolours the open forms.</summary>
        public static string ApplicationThemeName
        {
            get => applicationThemeName;
            set
            {
                applicationThemeName = value;
                foreach (Form form in Application.OpenForms) Apply(form);
            }
        }

        internal static void Apply(Form form)
        {
            if (applicationThemeName == null || !themes.TryGetValue(applicationThemeName, out Theme theme)) return;
            RadControlHelper.OnUiThread(form, () =>
            {
                form.BackColor = theme.BackColor;
                form.ForeColor = theme.ForeColor;
            });
        }
    }
}

namespace Telerik.WinControls.UI
{
    public class RadForm : Form, ISupportInitialize
    {
        private RootRadElement root;

        /// <summary>The application theme colours the form as it loads.</summary>
        protected override void OnLoad(System.EventArgs e)
        {
            ThemeResolutionService.Apply(this);
            base.OnLoad(e);
        }

        /// <summary>
        /// Under Mono a form disabled before it was first shown keeps its native window disabled when it is
        /// enabled again, so its controls take no clicks: the native window is enabled along with the form.
        /// </summary>
        protected override void OnEnabledChanged(System.EventArgs e)
        {
            base.OnEnabledChanged(e);
            if (Enabled && IsHandleCreated && System.Type.GetType("Mono.Runtime") != null)
            {
                typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI")
                    ?.GetMethod("EnableWindow", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)
                    ?.Invoke(null, new object[] { Handle, true });
            }
        }

        public RootRadElement RootElement => root ?? (root = RadControlHelper.CreateRoot(this));
        public bool EnableCodedUITests { get; set; }
        public string ThemeName { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }
}
