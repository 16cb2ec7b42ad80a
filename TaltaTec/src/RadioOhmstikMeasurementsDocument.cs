/*
 * Writes measurement lines to a text file chosen through a save dialog. GetFilePathFromUser offers
 * a timestamped default name and deletes any existing file at the chosen path. The constructor
 * then appends a title, creation date and column header, and each AppendMeasurement call appends
 * one line. Write errors are logged and swallowed, so lines can be lost without the caller seeing
 * an exception.
 */
using System;
using System.IO;
using System.Windows.Forms;
using JetBrains.Annotations;
using TaltaTec.Common;
using TaltaTec.Properties;


namespace TaltaTec {

    public class RadioOhmstikMeasurementsDocument {

        #region Public Methods and Operators

        public RadioOhmstikMeasurementsDocument([NotNull] string measurementsDocumentFilePath) {
            // Empty strings are rejected too, and also raise ArgumentNullException.
            if (String.IsNullOrEmpty(measurementsDocumentFilePath)) {
                throw new ArgumentNullException("measurementsDocumentFilePath");
            }

            AppendMeasurementCalls = 0;
            Filepath = measurementsDocumentFilePath;
            WriteHeader();
        }

        #endregion


        #region Properties

        internal int AppendMeasurementCalls { get; private set; }

        internal string Filepath { get; private set; }

        #endregion


        #region Methods

        internal void AppendMeasurement([NotNull] string measurementString) {
            if (String.IsNullOrEmpty(measurementString)) {
                throw new ArgumentNullException("measurementString");
            }

            try {
                // Incremented before the write, so failed writes are still counted.
                AppendMeasurementCalls++;
                File.AppendAllLines(Filepath, new[] {measurementString});

            }
            catch (Exception ex) {
                TaltaTecTrace.LogException(ex);
            }
        }


        [CanBeNull]
        internal static string GetFilePathFromUser() {
            // The minute-resolution timestamp prefix gives each session a distinct default name
            // unless two are started within the same minute.
            string filename = String.Format("{0}{1}", DateTime.Now.ToString("yyyyMMdd-HHmm"), Resources.Ohmstik_DefaultFilenameTag);
            filename = Common.Utilities.CleanFileName(filename);

            SaveFileDialog dialog = new SaveFileDialog {
                Title = Resources.Ohmstik_SaveDialogPromptString,
                FileName = filename,
                InitialDirectory = TaltaTecConfiguration.DocumentsDirPath,
                RestoreDirectory = true,
                Filter = Resources.Common_SaveFileDialogFilter_CSV,
                FilterIndex = 1
            };

            if (dialog.ShowDialog(InstrumentDisplayForm.GetInstance) == DialogResult.OK) {
                try {
                    // Header and measurements are appended, so an old file would otherwise keep
                    // its content ahead of the new lines.
                    if (File.Exists(dialog.FileName)) {
                        File.Delete(dialog.FileName);
                    }
                    return dialog.FileName;
                }
                catch (Exception ex) {
                    TaltaTecTrace.LogException(ex);
                    // Rethrown so a failed delete reaches the caller instead of returning a path
                    // that still holds old data.
                    throw;
                }
            }

            // Reached when the dialog is cancelled or closed without OK.
            return null;
        }

        #endregion


        #region Methods

        private void WriteHeader() {
            try {
                File.AppendAllLines(Filepath, new[] {
                    Resources.Ohmstik_CSVDocumentTitle,
                    String.Format(Resources.Ohmstik_CSVDocumentCreationDateFormatString, DateTime.Now),
                    Resources.Ohmstik_CSVDocumentHeader
                });
            }
            catch (Exception ex) {
                TaltaTecTrace.LogException(ex);
            }
        }

        #endregion

    }

}
