namespace TaltaTec.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"TaltaTec")]
        public string ApplicationName {
            get {
                return ((string)(this["ApplicationName"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"Ocean")]
        public string TelerikThemeName {
            get {
                return ((string)(this["TelerikThemeName"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"False")]
        public bool ShowThemeSelector {
            get {
                return ((bool)(this["ShowThemeSelector"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"<?xml version=""1.0"" encoding=""utf-16""?>
<ArrayOfString xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
  <string>DnpRecorderXStickSerialPortDevice</string>
  <string>SlapRecorderXStickSerialPortDevice</string>
  <string>IrSerialPortDevice</string>
  <string>OhmstikXStickSerialPortDevice</string>
  <string>GpsSerialPortDevice</string>
</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection TransportsToLoad {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["TransportsToLoad"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"False")]
        public bool RadioOhmstikOnly {
            get {
                return ((bool)(this["RadioOhmstikOnly"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"False")]
        public bool EnableDebugMenu {
            get {
                return ((bool)(this["EnableDebugMenu"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"False")]
        public bool EnableAuditing {
            get {
                return ((bool)(this["EnableAuditing"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"Information")]
        public string LoggingLevel {
            get {
                return ((string)(this["LoggingLevel"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"120")]
        public double NominalPhaseToGroundVoltage {
            get {
                return ((double)(this["NominalPhaseToGroundVoltage"]));
            }
            set {
                this["NominalPhaseToGroundVoltage"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"")]
        public string KnownRadioInstruments {
            get {
                return ((string)(this["KnownRadioInstruments"]));
            }
            set {
                this["KnownRadioInstruments"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection KnownGoodComPorts {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["KnownGoodComPorts"]));
            }
            set {
                this["KnownGoodComPorts"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"2")]
        public int ChartLineThickness {
            get {
                return ((int)(this["ChartLineThickness"]));
            }
            set {
                this["ChartLineThickness"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"0.5")]
        public float ChartSplineTension {
            get {
                return ((float)(this["ChartSplineTension"]));
            }
            set {
                this["ChartSplineTension"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"0, 0")]
        public global::System.Drawing.Point InstrumentDisplayForm_Location {
            get {
                return ((global::System.Drawing.Point)(this["InstrumentDisplayForm_Location"]));
            }
            set {
                this["InstrumentDisplayForm_Location"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"0, 0")]
        public global::System.Drawing.Size InstrumentDisplayForm_Size {
            get {
                return ((global::System.Drawing.Size)(this["InstrumentDisplayForm_Size"]));
            }
            set {
                this["InstrumentDisplayForm_Size"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"False")]
        public bool InstrumentDisplayForm_Maximized {
            get {
                return ((bool)(this["InstrumentDisplayForm_Maximized"]));
            }
            set {
                this["InstrumentDisplayForm_Maximized"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"False")]
        public bool InstrumentDisplayForm_Minimized {
            get {
                return ((bool)(this["InstrumentDisplayForm_Minimized"]));
            }
            set {
                this["InstrumentDisplayForm_Minimized"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"False")]
        public bool InstrumentDisplayForm_LocationSaved {
            get {
                return ((bool)(this["InstrumentDisplayForm_LocationSaved"]));
            }
            set {
                this["InstrumentDisplayForm_LocationSaved"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"0, 0")]
        public global::System.Drawing.Point ReportsForm_Location {
            get {
                return ((global::System.Drawing.Point)(this["ReportsForm_Location"]));
            }
            set {
                this["ReportsForm_Location"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"0, 0")]
        public global::System.Drawing.Size ReportsForm_Size {
            get {
                return ((global::System.Drawing.Size)(this["ReportsForm_Size"]));
            }
            set {
                this["ReportsForm_Size"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"False")]
        public bool ReportsForm_Maximized {
            get {
                return ((bool)(this["ReportsForm_Maximized"]));
            }
            set {
                this["ReportsForm_Maximized"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"False")]
        public bool ReportsForm_Minimized {
            get {
                return ((bool)(this["ReportsForm_Minimized"]));
            }
            set {
                this["ReportsForm_Minimized"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"False")]
        public bool ReportsForm_LocationSaved {
            get {
                return ((bool)(this["ReportsForm_LocationSaved"]));
            }
            set {
                this["ReportsForm_LocationSaved"] = value;
            }
        }
    }
}
