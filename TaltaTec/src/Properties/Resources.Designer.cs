namespace TaltaTec.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TaltaTec.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AboutBoxForm_TitleFormatString {
            get {
                return ResourceManager.GetString("AboutBoxForm_TitleFormatString", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap Common_ChartIcon {
            get {
                object obj = ResourceManager.GetObject("Common_ChartIcon", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Common_Icon_graph1 {
            get {
                object obj = ResourceManager.GetObject("Common_Icon_graph1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Common_Icon_graph2 {
            get {
                object obj = ResourceManager.GetObject("Common_Icon_graph2", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon Common_Icon_Ohmstik {
            get {
                object obj = ResourceManager.GetObject("Common_Icon_Ohmstik", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon Common_Icon_Softlink {
            get {
                object obj = ResourceManager.GetObject("Common_Icon_Softlink", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon Common_Icon_Steelhead {
            get {
                object obj = ResourceManager.GetObject("Common_Icon_Steelhead", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Common_led_rounded_h_grey_clker_com {
            get {
                object obj = ResourceManager.GetObject("Common_led_rounded_h_grey_clker_com", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Common_led_rounded_h_red_clker_com {
            get {
                object obj = ResourceManager.GetObject("Common_led_rounded_h_red_clker_com", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Common_Logo {
            get {
                object obj = ResourceManager.GetObject("Common_Logo", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Common_MainDocumentsFolderName {
            get {
                return ResourceManager.GetString("Common_MainDocumentsFolderName", resourceCulture);
            }
        }
        
        internal static string Common_MainLogFileName {
            get {
                return ResourceManager.GetString("Common_MainLogFileName", resourceCulture);
            }
        }
        
        internal static string Common_MainLogFolderName {
            get {
                return ResourceManager.GetString("Common_MainLogFolderName", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap Common_round_button_gray_all_free_download_com {
            get {
                object obj = ResourceManager.GetObject("Common_round_button_gray_all_free_download_com", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Common_round_button_red_all_free_download_com {
            get {
                object obj = ResourceManager.GetObject("Common_round_button_red_all_free_download_com", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Common_SaveFile_ReadingsFileFormatString {
            get {
                return ResourceManager.GetString("Common_SaveFile_ReadingsFileFormatString", resourceCulture);
            }
        }
        
        internal static string Common_SaveFileDialogFilter_CSV {
            get {
                return ResourceManager.GetString("Common_SaveFileDialogFilter_CSV", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap Common_TaltaTecBackground {
            get {
                object obj = ResourceManager.GetObject("Common_TaltaTecBackground", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon Common_SoftLink_Icon {
            get {
                object obj = ResourceManager.GetObject("Common_SoftLink_Icon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Common_StopIcon {
            get {
                object obj = ResourceManager.GetObject("Common_StopIcon", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Common_ThemeSelectorIcon {
            get {
                object obj = ResourceManager.GetObject("Common_ThemeSelectorIcon", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string ConfigurationForm_DoubleNewLine {
            get {
                return ResourceManager.GetString("ConfigurationForm_DoubleNewLine", resourceCulture);
            }
        }
        
        internal static string ConfigurationForm_Uploading_configuration_for {
            get {
                return ResourceManager.GetString("ConfigurationForm_Uploading_configuration_for", resourceCulture);
            }
        }
        
        internal static string DesktopAlert_CaptionText {
            get {
                return ResourceManager.GetString("DesktopAlert_CaptionText", resourceCulture);
            }
        }
        
        internal static string DesktopAlert_DownloadSuccessFormatString {
            get {
                return ResourceManager.GetString("DesktopAlert_DownloadSuccessFormatString", resourceCulture);
            }
        }
        
        internal static string DesktopAlert_ErrorFormatString {
            get {
                return ResourceManager.GetString("DesktopAlert_ErrorFormatString", resourceCulture);
            }
        }
        
        internal static string DesktopAlert_PartialDownloadFormatString {
            get {
                return ResourceManager.GetString("DesktopAlert_PartialDownloadFormatString", resourceCulture);
            }
        }
        
        internal static string ErrorWhileSavingFileFormatString {
            get {
                return ResourceManager.GetString("ErrorWhileSavingFileFormatString", resourceCulture);
            }
        }
        
        internal static byte[] FileTemplate_Amcorder {
            get {
                object obj = ResourceManager.GetObject("FileTemplate_Amcorder", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] FileTemplate_TMS {
            get {
                object obj = ResourceManager.GetObject("FileTemplate_TMS", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] FileTemplate_Varcorder {
            get {
                object obj = ResourceManager.GetObject("FileTemplate_Varcorder", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] FileTemplate_Varcorder_Legacy {
            get {
                object obj = ResourceManager.GetObject("FileTemplate_Varcorder_Legacy", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string GPS_LatitudeFormatString {
            get {
                return ResourceManager.GetString("GPS_LatitudeFormatString", resourceCulture);
            }
        }
        
        internal static string GPS_LatLongFormatString {
            get {
                return ResourceManager.GetString("GPS_LatLongFormatString", resourceCulture);
            }
        }
        
        internal static string GPS_LongitudeFormatString {
            get {
                return ResourceManager.GetString("GPS_LongitudeFormatString", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap icon_arrowdown_1 {
            get {
                object obj = ResourceManager.GetObject("icon_arrowdown_1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap icon_arrowdown_2 {
            get {
                object obj = ResourceManager.GetObject("icon_arrowdown_2", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap icon_clock_1 {
            get {
                object obj = ResourceManager.GetObject("icon_clock_1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap icon_clock_2 {
            get {
                object obj = ResourceManager.GetObject("icon_clock_2", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap icon_preferences_1 {
            get {
                object obj = ResourceManager.GetObject("icon_preferences_1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap icon_preferences_2 {
            get {
                object obj = ResourceManager.GetObject("icon_preferences_2", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap icon_reload_1 {
            get {
                object obj = ResourceManager.GetObject("icon_reload_1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap icon_reload_2 {
            get {
                object obj = ResourceManager.GetObject("icon_reload_2", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string InstrumentDisplayForm__0__instruments_found {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm__0__instruments_found", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_All_Excel_Files {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_All_Excel_Files", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_An_error_occurred_while_getting_information_about_this_instrument {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_An_error_occurred_while_getting_information_about_this_i" +
                        "nstrument", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_Closing_serial_ports_and_cleaning_up {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_Closing_serial_ports_and_cleaning_up", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_Detecting_attached_USB_devices {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_Detecting_attached_USB_devices", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_Detecting_available_instruments {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_Detecting_available_instruments", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_Discovering_ports_and_instruments__Please_wait_a_moment {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_Discovering_ports_and_instruments__Please_wait_a_moment", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_Downloading_configuration_for {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_Downloading_configuration_for", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_ExcelWorkbookExtension {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_ExcelWorkbookExtension", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_ExcelWorkbookFileType {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_ExcelWorkbookFileType", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_FileOpenButton_Click_Reading {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_FileOpenButton_Click_Reading", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_FileOpenDialogName {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_FileOpenDialogName", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_GraphButtonTooltip {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_GraphButtonTooltip", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_LegacyExcelWorkbookExtension {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_LegacyExcelWorkbookExtension", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_LegacyExcelWorkbookFileType {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_LegacyExcelWorkbookFileType", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_Loading_support_for_transport {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_Loading_support_for_transport", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_No_instruments_found_yet {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_No_instruments_found_yet", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_One_instrument_found {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_One_instrument_found", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_The_file_could_not_be_opened {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_The_file_could_not_be_opened", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_ToolTipBatteryCondition {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_ToolTipBatteryCondition", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_ToolTipClock_Synch_Status {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_ToolTipClock_Synch_Status", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_ToolTipDescription {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_ToolTipDescription", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_ToolTipInstrumentNameAndType {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_ToolTipInstrumentNameAndType", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_ToolTipLineCondition {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_ToolTipLineCondition", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_ToolTipLogInterval {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_ToolTipLogInterval", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_ToolTipSampleInterval {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_ToolTipSampleInterval", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_ToolTipSerial {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_ToolTipSerial", resourceCulture);
            }
        }
        
        internal static string InstrumentDisplayForm_ToolTipTotaKwh {
            get {
                return ResourceManager.GetString("InstrumentDisplayForm_ToolTipTotaKwh", resourceCulture);
            }
        }
        
        internal static string InstrumentListViewVisualItem_Configure {
            get {
                return ResourceManager.GetString("InstrumentListViewVisualItem_Configure", resourceCulture);
            }
        }
        
        internal static string InstrumentListViewVisualItem_Configure_Button_Name {
            get {
                return ResourceManager.GetString("InstrumentListViewVisualItem_Configure_Button_Name", resourceCulture);
            }
        }
        
        internal static string InstrumentListViewVisualItem_Download_Button_Name {
            get {
                return ResourceManager.GetString("InstrumentListViewVisualItem_Download_Button_Name", resourceCulture);
            }
        }
        
        internal static string InstrumentListViewVisualItem_Download_Data {
            get {
                return ResourceManager.GetString("InstrumentListViewVisualItem_Download_Data", resourceCulture);
            }
        }
        
        internal static string InstrumentListViewVisualItem_Refresh {
            get {
                return ResourceManager.GetString("InstrumentListViewVisualItem_Refresh", resourceCulture);
            }
        }
        
        internal static string InstrumentUiDataItem_UnknownInstrumentName {
            get {
                return ResourceManager.GetString("InstrumentUiDataItem_UnknownInstrumentName", resourceCulture);
            }
        }
        
        internal static string ListItemFormatString_MeterInstrument {
            get {
                return ResourceManager.GetString("ListItemFormatString_MeterInstrument", resourceCulture);
            }
        }
        
        internal static string ListItemFormatString_RecorderInstrument {
            get {
                return ResourceManager.GetString("ListItemFormatString_RecorderInstrument", resourceCulture);
            }
        }
        
        internal static string ListItemFormatString_UnknownInstrument {
            get {
                return ResourceManager.GetString("ListItemFormatString_UnknownInstrument", resourceCulture);
            }
        }
        
        internal static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        internal static string Ohmstik_CSVDocumentCreationDateFormatString {
            get {
                return ResourceManager.GetString("Ohmstik_CSVDocumentCreationDateFormatString", resourceCulture);
            }
        }
        
        internal static string Ohmstik_CSVDocumentHeader {
            get {
                return ResourceManager.GetString("Ohmstik_CSVDocumentHeader", resourceCulture);
            }
        }
        
        internal static string Ohmstik_CSVDocumentTitle {
            get {
                return ResourceManager.GetString("Ohmstik_CSVDocumentTitle", resourceCulture);
            }
        }
        
        internal static string Ohmstik_DefaultFilenameTag {
            get {
                return ResourceManager.GetString("Ohmstik_DefaultFilenameTag", resourceCulture);
            }
        }
        
        internal static string Ohmstik_EndMeasurementsButtonName {
            get {
                return ResourceManager.GetString("Ohmstik_EndMeasurementsButtonName", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap Ohmstik_LCD_NoSignal {
            get {
                object obj = ResourceManager.GetObject("Ohmstik_LCD_NoSignal", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Ohmstik_LCD_TaltaTecLogo {
            get {
                object obj = ResourceManager.GetObject("Ohmstik_LCD_TaltaTecLogo", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Ohmstik_MeasurementFormatString {
            get {
                return ResourceManager.GetString("Ohmstik_MeasurementFormatString", resourceCulture);
            }
        }
        
        internal static string Ohmstik_MeasurementStatusFinal {
            get {
                return ResourceManager.GetString("Ohmstik_MeasurementStatusFinal", resourceCulture);
            }
        }
        
        internal static string Ohmstik_MeasurementStatusUpdating {
            get {
                return ResourceManager.GetString("Ohmstik_MeasurementStatusUpdating", resourceCulture);
            }
        }
        
        internal static string Ohmstik_NumMeasurementsWrittenFormatString {
            get {
                return ResourceManager.GetString("Ohmstik_NumMeasurementsWrittenFormatString", resourceCulture);
            }
        }
        
        internal static string Ohmstik_SaveDialogPromptString {
            get {
                return ResourceManager.GetString("Ohmstik_SaveDialogPromptString", resourceCulture);
            }
        }
        
        internal static string Ohmstik_TemporaryFileFormatString {
            get {
                return ResourceManager.GetString("Ohmstik_TemporaryFileFormatString", resourceCulture);
            }
        }
        
        internal static string OptionsForm__0__radio_instruments_remembered {
            get {
                return ResourceManager.GetString("OptionsForm__0__radio_instruments_remembered", resourceCulture);
            }
        }
        
        internal static string OptionsForm_Save_Options {
            get {
                return ResourceManager.GetString("OptionsForm_Save_Options", resourceCulture);
            }
        }
        
        internal static string OptionsForm_You_have_changed_some_options__Would_you_like_to_save_those_changes_ {
            get {
                return ResourceManager.GetString("OptionsForm_You_have_changed_some_options__Would_you_like_to_save_those_chang" +
                        "es_", resourceCulture);
            }
        }
        
        internal static string ProgressBarDownloadStatusFormatString {
            get {
                return ResourceManager.GetString("ProgressBarDownloadStatusFormatString", resourceCulture);
            }
        }
        
        internal static string RadioOhmstikForm_Grid_Amps {
            get {
                return ResourceManager.GetString("RadioOhmstikForm_Grid_Amps", resourceCulture);
            }
        }
        
        internal static string RadioOhmstikForm_Grid_Comment {
            get {
                return ResourceManager.GetString("RadioOhmstikForm_Grid_Comment", resourceCulture);
            }
        }
        
        internal static string RadioOhmstikForm_Grid_GPS {
            get {
                return ResourceManager.GetString("RadioOhmstikForm_Grid_GPS", resourceCulture);
            }
        }
        
        internal static string RadioOhmstikForm_Grid_ID {
            get {
                return ResourceManager.GetString("RadioOhmstikForm_Grid_ID", resourceCulture);
            }
        }
        
        internal static string RadioOhmstikForm_Grid_Time {
            get {
                return ResourceManager.GetString("RadioOhmstikForm_Grid_Time", resourceCulture);
            }
        }
        
        internal static string RadioOhmstikForm_Grid_uOhms {
            get {
                return ResourceManager.GetString("RadioOhmstikForm_Grid_uOhms", resourceCulture);
            }
        }
        
        internal static string RadioOhmstikForm_Opening_Data_File {
            get {
                return ResourceManager.GetString("RadioOhmstikForm_Opening_Data_File", resourceCulture);
            }
        }
        
        internal static string RadioOhmstikForm_Opening_the_file_will_terminate_data_collection__Are_you_sure {
            get {
                return ResourceManager.GetString("RadioOhmstikForm_Opening_the_file_will_terminate_data_collection__Are_you_sure", resourceCulture);
            }
        }
        
        internal static string RadioOhmstikForm_Taking_measurement {
            get {
                return ResourceManager.GetString("RadioOhmstikForm_Taking_measurement", resourceCulture);
            }
        }
        
        internal static string RadioOhmstikForm_Waiting_for_Ohmstik {
            get {
                return ResourceManager.GetString("RadioOhmstikForm_Waiting_for_Ohmstik", resourceCulture);
            }
        }
        
        internal static string RecorderConfigurationForm__0__minute {
            get {
                return ResourceManager.GetString("RecorderConfigurationForm__0__minute", resourceCulture);
            }
        }
        
        internal static string RecorderConfigurationForm__0__minutes {
            get {
                return ResourceManager.GetString("RecorderConfigurationForm__0__minutes", resourceCulture);
            }
        }
        
        internal static string RecorderConfigurationForm__0__second {
            get {
                return ResourceManager.GetString("RecorderConfigurationForm__0__second", resourceCulture);
            }
        }
        
        internal static string RecorderConfigurationForm__0__seconds {
            get {
                return ResourceManager.GetString("RecorderConfigurationForm__0__seconds", resourceCulture);
            }
        }
        
        internal static string RecorderConfigurationForm_An_unexpected_error_occurred {
            get {
                return ResourceManager.GetString("RecorderConfigurationForm_An_unexpected_error_occurred", resourceCulture);
            }
        }
        
        internal static string RecorderConfigurationForm_Configuration_upload_status {
            get {
                return ResourceManager.GetString("RecorderConfigurationForm_Configuration_upload_status", resourceCulture);
            }
        }
        
        internal static string RecorderConfigurationForm_EraseDevicePrompt {
            get {
                return ResourceManager.GetString("RecorderConfigurationForm_EraseDevicePrompt", resourceCulture);
            }
        }
        
        internal static string RecorderConfigurationForm_Erasing_Device_Status_Prompt {
            get {
                return ResourceManager.GetString("RecorderConfigurationForm_Erasing_Device_Status_Prompt", resourceCulture);
            }
        }
        
        internal static string RecorderConfigurationForm_Logging_report_status {
            get {
                return ResourceManager.GetString("RecorderConfigurationForm_Logging_report_status", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm__0__downloaded {
            get {
                return ResourceManager.GetString("RecorderDisplayForm__0__downloaded", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm__0__saved_successfully_ {
            get {
                return ResourceManager.GetString("RecorderDisplayForm__0__saved_successfully_", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm__GridColumnHeader_Current_A {
            get {
                return ResourceManager.GetString("RecorderDisplayForm__GridColumnHeader_Current_A", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm__GridColumnHeader_Current_B {
            get {
                return ResourceManager.GetString("RecorderDisplayForm__GridColumnHeader_Current_B", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm__GridColumnHeader_Energy_A {
            get {
                return ResourceManager.GetString("RecorderDisplayForm__GridColumnHeader_Energy_A", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm__GridColumnHeader_Energy_B {
            get {
                return ResourceManager.GetString("RecorderDisplayForm__GridColumnHeader_Energy_B", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_An_error_occurred_while_trying_to_download_readings {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_An_error_occurred_while_trying_to_download_readings", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_Battery_ConditionLabel {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_Battery_ConditionLabel", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_Csv_FileExtension {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_Csv_FileExtension", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_Csv_FileHeader_Description {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_Csv_FileHeader_Description", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_Csv_FileHeader_File_Created {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_Csv_FileHeader_File_Created", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_Csv_FileHeader_Instrument {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_Csv_FileHeader_Instrument", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_Csv_FileHeader_Name {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_Csv_FileHeader_Name", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_Csv_FileHeader_Voltage {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_Csv_FileHeader_Voltage", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_Csv_FileType {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_Csv_FileType", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_Download_Error {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_Download_Error", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_GridColumnHeader__PF_Lead {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_GridColumnHeader__PF_Lead", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_GridColumnHeader_Amps {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_GridColumnHeader_Amps", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_GridColumnHeader_KVARS {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_GridColumnHeader_KVARS", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_GridColumnHeader_KWH {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_GridColumnHeader_KWH", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_GridColumnHeader_PF_Lag {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_GridColumnHeader_PF_Lag", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_GridColumnHeader_RawPowerFactor {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_GridColumnHeader_RawPowerFactor", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_GridColumnHeader_Time {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_GridColumnHeader_Time", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_HW_VersionLabel {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_HW_VersionLabel", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_Line_ConditionLabel {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_Line_ConditionLabel", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_LiveChartSeries_Amps {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_LiveChartSeries_Amps", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_LiveChartSeries_Current {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_LiveChartSeries_Current", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_LiveChartSeries_Energy {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_LiveChartSeries_Energy", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_LiveChartSeries_KVARS {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_LiveChartSeries_KVARS", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_LiveChartSeries_kWh {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_LiveChartSeries_kWh", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_LiveChartSeries_PF {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_LiveChartSeries_PF", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_LiveChartSeries_Voltage {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_LiveChartSeries_Voltage", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_MoreDetails {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_MoreDetails", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_NumReadingsVsTotalNum {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_NumReadingsVsTotalNum", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_Power_RestoredLabel {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_Power_RestoredLabel", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_ProgressBar_Unexpected_status {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_ProgressBar_Unexpected_status", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_Save_file_prompts {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_Save_file_prompts", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_SaveDataBeforeClosingMessage {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_SaveDataBeforeClosingMessage", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_SaveDialogTitle {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_SaveDialogTitle", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_SerialLabel {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_SerialLabel", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_Total_kWhLabel {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_Total_kWhLabel", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_WaitingBar_Connecting_to_instrument {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_WaitingBar_Connecting_to_instrument", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_WaitingBar_Starting_download {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_WaitingBar_Starting_download", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_WaitingBar_Stopping {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_WaitingBar_Stopping", resourceCulture);
            }
        }
        
        internal static string RecorderDisplayForm_WaitingBar_Waiting_for_instrument {
            get {
                return ResourceManager.GetString("RecorderDisplayForm_WaitingBar_Waiting_for_instrument", resourceCulture);
            }
        }
        
        internal static string ReportsForm__0___Amps_ {
            get {
                return ResourceManager.GetString("ReportsForm__0___Amps_", resourceCulture);
            }
        }
        
        internal static string ReportsForm__0___Current_A_ {
            get {
                return ResourceManager.GetString("ReportsForm__0___Current_A_", resourceCulture);
            }
        }
        
        internal static string ReportsForm__0___Current_B_ {
            get {
                return ResourceManager.GetString("ReportsForm__0___Current_B_", resourceCulture);
            }
        }
        
        internal static string ReportsForm__0___Energy_A_ {
            get {
                return ResourceManager.GetString("ReportsForm__0___Energy_A_", resourceCulture);
            }
        }
        
        internal static string ReportsForm__0___Energy_B_ {
            get {
                return ResourceManager.GetString("ReportsForm__0___Energy_B_", resourceCulture);
            }
        }
        
        internal static string ReportsForm__0___Kilovars_ {
            get {
                return ResourceManager.GetString("ReportsForm__0___Kilovars_", resourceCulture);
            }
        }
        
        internal static string ReportsForm__0___kWh_ {
            get {
                return ResourceManager.GetString("ReportsForm__0___kWh_", resourceCulture);
            }
        }
        
        internal static string ReportsForm__0___PF_ {
            get {
                return ResourceManager.GetString("ReportsForm__0___PF_", resourceCulture);
            }
        }
        
        internal static string ReportsForm__0___Voltage_ {
            get {
                return ResourceManager.GetString("ReportsForm__0___Voltage_", resourceCulture);
            }
        }
        
        internal static string ReportsForm__PF_ {
            get {
                return ResourceManager.GetString("ReportsForm__PF_", resourceCulture);
            }
        }
        
        internal static string ReportsForm_ChartLabelFormat {
            get {
                return ResourceManager.GetString("ReportsForm_ChartLabelFormat", resourceCulture);
            }
        }
        
        internal static string ReportsForm_Current_A {
            get {
                return ResourceManager.GetString("ReportsForm_Current_A", resourceCulture);
            }
        }
        
        internal static string ReportsForm_Current_B {
            get {
                return ResourceManager.GetString("ReportsForm_Current_B", resourceCulture);
            }
        }
        
        internal static string ReportsForm_Energy_A {
            get {
                return ResourceManager.GetString("ReportsForm_Energy_A", resourceCulture);
            }
        }
        
        internal static string ReportsForm_Energy_B {
            get {
                return ResourceManager.GetString("ReportsForm_Energy_B", resourceCulture);
            }
        }
        
        internal static string ReportsForm_Power_Factor {
            get {
                return ResourceManager.GetString("ReportsForm_Power_Factor", resourceCulture);
            }
        }
        
        internal static string ReportsForm_TaltaTec_Report_printed_on__0_ {
            get {
                return ResourceManager.GetString("ReportsForm_TaltaTec_Report_printed_on__0_", resourceCulture);
            }
        }
        
        internal static string ReportsForm_Voltage {
            get {
                return ResourceManager.GetString("ReportsForm_Voltage", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap TaltaTecProductTypeTms {
            get {
                object obj = ResourceManager.GetObject("TaltaTecProductTypeTms", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string TmsConfigurationForm_An_error_occurred_while_erasing_the_readings {
            get {
                return ResourceManager.GetString("TmsConfigurationForm_An_error_occurred_while_erasing_the_readings", resourceCulture);
            }
        }
        
        internal static string TmsConfigurationForm_Connecting_to_device {
            get {
                return ResourceManager.GetString("TmsConfigurationForm_Connecting_to_device", resourceCulture);
            }
        }
        
        internal static string TmsConfigurationForm_Erasing_the_readings_on_the_device {
            get {
                return ResourceManager.GetString("TmsConfigurationForm_Erasing_the_readings_on_the_device", resourceCulture);
            }
        }
        
        internal static string TmsConfigurationForm_serial_port_is_in_use {
            get {
                return ResourceManager.GetString("TmsConfigurationForm_serial_port_is_in_use", resourceCulture);
            }
        }
        
        internal static string TmsConfigurationForm_The_configuration_couldn_t_be_uploaded_right_now {
            get {
                return ResourceManager.GetString("TmsConfigurationForm_The_configuration_couldn_t_be_uploaded_right_now", resourceCulture);
            }
        }
        
        internal static string TmsConfigurationForm_The_readings_on_your_device_have_been_erased {
            get {
                return ResourceManager.GetString("TmsConfigurationForm_The_readings_on_your_device_have_been_erased", resourceCulture);
            }
        }
        
        internal static string TmsConfigurationForm_Uploading_configuration_and_rebooting_the_device {
            get {
                return ResourceManager.GetString("TmsConfigurationForm_Uploading_configuration_and_rebooting_the_device", resourceCulture);
            }
        }
        
        internal static string TmsConfigurationForm_Verifying_the_new_configuration {
            get {
                return ResourceManager.GetString("TmsConfigurationForm_Verifying_the_new_configuration", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap UIMock_TaltaTecProductTypeAmcorder {
            get {
                object obj = ResourceManager.GetObject("UIMock_TaltaTecProductTypeAmcorder", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap UIMock_TaltaTecProductTypeOhmstik {
            get {
                object obj = ResourceManager.GetObject("UIMock_TaltaTecProductTypeOhmstik", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap UIMock_TaltaTecProductTypeVarcorder {
            get {
                object obj = ResourceManager.GetObject("UIMock_TaltaTecProductTypeVarcorder", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap UIMock_TaltaTecTransportTypeIrImage {
            get {
                object obj = ResourceManager.GetObject("UIMock_TaltaTecTransportTypeIrImage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap UIMock_TaltaTecTransportTypeXstick {
            get {
                object obj = ResourceManager.GetObject("UIMock_TaltaTecTransportTypeXstick", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap UIMock_TaltaTecUnknownInstrumentImage {
            get {
                object obj = ResourceManager.GetObject("UIMock_TaltaTecUnknownInstrumentImage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
