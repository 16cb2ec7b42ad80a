/*
 * Shows a modal dialog where the user can change the nominal phase-to-ground voltage kept in
 * TaltaTecConfiguration. The static entry point does nothing while WaitForm.IsWaiting is set.
 * Otherwise it tries a shared static lock without waiting, so a call made while another holds the
 * lock shows no second dialog. It seeds the form from the current configuration value and shows it
 * owned by InstrumentDisplayForm.GetInstance. Only the Change button writes the spinner value
 * back; Don't Change, or Escape through CancelButton, closes the dialog without writing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using Telerik.WinControls;
using Telerik.WinControls.UI;

using TaltaTec.Common;

namespace TaltaTec
{
    /// <summary>
    /// TaltaTec form for gathering a nominal voltage value.
    /// </summary>
    public class VoltageRequestForm
        : RadForm
    {
        private static readonly object LockThis = new object();

        private IContainer components;
        private RadButton CancelButtonControl;
        private RadButton OkButton;
        private RadSpinEditor NominalPhaseToGroundVoltageControl;

        /// <summary>
        /// Creates a new <see cref="VoltageRequestForm"/>.
        /// </summary>
        private VoltageRequestForm(double nominalPhaseToGroundVoltage)
        {
            InitializeComponent();

            // Assign nominal voltage to voltage edit control
            NominalPhaseToGroundVoltageControl.Value = (decimal)nominalPhaseToGroundVoltage;
        }

        /// <summary>
        /// Request nominal voltage from user.
        /// </summary>
        /// <remarks>
        /// Display voltage request form...
        /// </remarks>
        public static void RequestNominalPhaseToGroundVoltage()
        {
            if (WaitForm.IsWaiting)
                return;

            bool lockTaken = false;

            try
            {
                // A zero timeout returns at once with lockTaken still false when the lock is busy,
                // so the call just skips the dialog.
                Monitor.TryEnter(LockThis, 0, ref lockTaken);

                if (lockTaken)
                {
                    using (var form = new VoltageRequestForm(TaltaTecConfiguration.NominalPhaseToGroundVoltage))
                        form.ShowDialog(InstrumentDisplayForm.GetInstance);
                }
            }
            finally
            {
                // Exit only when the lock was acquired, because Monitor.Exit throws
                // SynchronizationLockException for a lock this thread does not hold.
                if (lockTaken)
                    Monitor.Exit(LockThis);
            }
        }

        #region [ Event Handlers ]

        private void OkButton_Click(object sender, EventArgs e)
        {
            // Update global option for nominal phase to ground voltages
            TaltaTecConfiguration.NominalPhaseToGroundVoltage = (double)NominalPhaseToGroundVoltageControl.Value;
        }

        private void CancelButtonControl_Click(object sender, EventArgs e)
        {

        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.CancelButtonControl = new RadButton();
            this.OkButton = new RadButton();
            this.NominalPhaseToGroundVoltageControl = new RadSpinEditor();
            RadLabel radLabel1 = new RadLabel();
            ((ISupportInitialize)(radLabel1)).BeginInit();
            ((ISupportInitialize)(this.CancelButtonControl)).BeginInit();
            ((ISupportInitialize)(this.OkButton)).BeginInit();
            ((ISupportInitialize)(this.NominalPhaseToGroundVoltageControl)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // radLabel1
            // 
            radLabel1.Location = new Point(12, 19);
            radLabel1.Name = "radLabel1";
            radLabel1.Size = new Size(236, 18);
            radLabel1.TabIndex = 12;
            radLabel1.Text = "Change the nominal phase to ground voltage:";
            // 
            // CancelButtonControl
            // 
            this.CancelButtonControl.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.CancelButtonControl.DialogResult = DialogResult.Cancel;
            this.CancelButtonControl.Location = new Point(12, 104);
            this.CancelButtonControl.Name = "CancelButtonControl";
            this.CancelButtonControl.Size = new Size(110, 24);
            this.CancelButtonControl.TabIndex = 10;
            this.CancelButtonControl.Text = "Don't Change";
            this.CancelButtonControl.Click += new EventHandler(this.CancelButtonControl_Click);
            // 
            // OkButton
            // 
            this.OkButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.OkButton.DialogResult = DialogResult.OK;
            this.OkButton.Location = new Point(289, 104);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new Size(110, 24);
            this.OkButton.TabIndex = 9;
            this.OkButton.Text = "Change";
            this.OkButton.Click += new EventHandler(this.OkButton_Click);
            // 
            // NominalPhaseToGroundVoltageControl
            // 
            this.NominalPhaseToGroundVoltageControl.Increment = new decimal(new int[] { 10, 0, 0, 0 });
            this.NominalPhaseToGroundVoltageControl.Location = new Point(299, 19);
            this.NominalPhaseToGroundVoltageControl.Maximum = new decimal(new int[] { 50000, 0, 0, 0 });
            this.NominalPhaseToGroundVoltageControl.Name = "NominalPhaseToGroundVoltageControl";
            this.NominalPhaseToGroundVoltageControl.Size = new Size(100, 20);
            this.NominalPhaseToGroundVoltageControl.TabIndex = 13;
            this.NominalPhaseToGroundVoltageControl.TabStop = false;
            // 
            // VoltageRequestForm
            // 
            this.AcceptButton = this.OkButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.CancelButtonControl;
            this.ClientSize = new Size(417, 142);
            this.ControlBox = false;
            this.Controls.Add(this.NominalPhaseToGroundVoltageControl);
            this.Controls.Add(radLabel1);
            this.Controls.Add(this.CancelButtonControl);
            this.Controls.Add(this.OkButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.Name = "VoltageRequestForm";
            this.RootElement.ApplyShapeToControl = true;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Nominal Phase to Ground Voltage";
            ((ISupportInitialize)(radLabel1)).EndInit();
            ((ISupportInitialize)(this.CancelButtonControl)).EndInit();
            ((ISupportInitialize)(this.OkButton)).EndInit();
            ((ISupportInitialize)(this.NominalPhaseToGroundVoltageControl)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
