using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace TaltaTec
{
	partial class OptionsForm
	{
		private void InitializeComponent()
		{
			this.OkButton = new RadButton();
			this.closeButton = new RadButton();
			this.resetButton = new RadButton();
			this.clearRememberedRadiosButton = new RadButton();
			this.radGroupBox1 = new RadGroupBox();
			this.exampleChartView = new RadChartView();
			this.chartLineThicknessSpinEditor = new RadSpinEditor();
			this.chartSplineTensionTrackBar = new RadTrackBar();
			this.NominalPhaseToGroundVoltageControl = new RadSpinEditor();
			this.loggingLevelDropDownList = new RadDropDownList();
			this.radLabel2 = new RadLabel();
			this.radLabel4 = new RadLabel();
			this.SplineTensionValueLabel = new RadLabel();
			this.chartSplineTensionValueLabel = new RadLabel();
			this.NominalPhaseToGroundVoltageTitleLabel = new RadLabel();
			this.rememberedRadiosLabel = new RadLabel();
			((ISupportInitialize)(this.radGroupBox1)).BeginInit();
			this.radGroupBox1.SuspendLayout();
			((ISupportInitialize)(this.chartLineThicknessSpinEditor)).BeginInit();
			((ISupportInitialize)(this.chartSplineTensionTrackBar)).BeginInit();
			((ISupportInitialize)(this.NominalPhaseToGroundVoltageControl)).BeginInit();
			((ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// radGroupBox1
			// 
			this.radGroupBox1.Controls.Add(this.radLabel2);
			this.radGroupBox1.Controls.Add(this.chartLineThicknessSpinEditor);
			this.radGroupBox1.Controls.Add(this.SplineTensionValueLabel);
			this.radGroupBox1.Controls.Add(this.chartSplineTensionTrackBar);
			this.radGroupBox1.Controls.Add(this.chartSplineTensionValueLabel);
			this.radGroupBox1.Controls.Add(this.exampleChartView);
			this.radGroupBox1.HeaderText = "Charts";
			this.radGroupBox1.Location = new Point(12, 12);
			this.radGroupBox1.Name = "radGroupBox1";
			this.radGroupBox1.Size = new Size(560, 200);
			this.radGroupBox1.TabIndex = 0;
			this.radGroupBox1.Text = "Charts";
			// 
			// radLabel2
			// 
			this.radLabel2.Location = new Point(12, 30);
			this.radLabel2.Name = "radLabel2";
			this.radLabel2.Size = new Size(90, 18);
			this.radLabel2.TabIndex = 0;
			this.radLabel2.Text = "Line thickness:";
			// 
			// chartLineThicknessSpinEditor
			// 
			this.chartLineThicknessSpinEditor.Location = new Point(150, 28);
			this.chartLineThicknessSpinEditor.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
			this.chartLineThicknessSpinEditor.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.chartLineThicknessSpinEditor.Name = "chartLineThicknessSpinEditor";
			this.chartLineThicknessSpinEditor.Size = new Size(80, 20);
			this.chartLineThicknessSpinEditor.TabIndex = 1;
			this.chartLineThicknessSpinEditor.Value = new decimal(new int[] { 1, 0, 0, 0 });
			this.chartLineThicknessSpinEditor.ValueChanged += new EventHandler(this.chartLineThicknessSpinEditor_ValueChanged);
			// 
			// SplineTensionValueLabel
			// 
			this.SplineTensionValueLabel.Location = new Point(12, 70);
			this.SplineTensionValueLabel.Name = "SplineTensionValueLabel";
			this.SplineTensionValueLabel.Size = new Size(90, 18);
			this.SplineTensionValueLabel.TabIndex = 2;
			this.SplineTensionValueLabel.Text = "Spline tension:";
			// 
			// chartSplineTensionTrackBar
			// 
			this.chartSplineTensionTrackBar.LargeChange = 10;
			this.chartSplineTensionTrackBar.Location = new Point(12, 95);
			this.chartSplineTensionTrackBar.Maximum = 100f;
			this.chartSplineTensionTrackBar.Name = "chartSplineTensionTrackBar";
			this.chartSplineTensionTrackBar.Size = new Size(218, 37);
			this.chartSplineTensionTrackBar.TabIndex = 3;
			this.chartSplineTensionTrackBar.ValueChanged += new EventHandler(this.chartSplineTensionTrackBar_ValueChanged);
			// 
			// chartSplineTensionValueLabel
			// 
			this.chartSplineTensionValueLabel.Location = new Point(150, 70);
			this.chartSplineTensionValueLabel.Name = "chartSplineTensionValueLabel";
			this.chartSplineTensionValueLabel.Size = new Size(40, 18);
			this.chartSplineTensionValueLabel.TabIndex = 4;
			this.chartSplineTensionValueLabel.Text = "0";
			// 
			// exampleChartView
			// 
			this.exampleChartView.Size = new Size(290, 175);
			this.exampleChartView.TabIndex = 5;
			// 
			// NominalPhaseToGroundVoltageTitleLabel
			// 
			this.NominalPhaseToGroundVoltageTitleLabel.Location = new Point(12, 226);
			this.NominalPhaseToGroundVoltageTitleLabel.Name = "NominalPhaseToGroundVoltageTitleLabel";
			this.NominalPhaseToGroundVoltageTitleLabel.Size = new Size(200, 18);
			this.NominalPhaseToGroundVoltageTitleLabel.TabIndex = 1;
			this.NominalPhaseToGroundVoltageTitleLabel.Text = "Nominal phase to ground voltage:";
			// 
			// NominalPhaseToGroundVoltageControl
			// 
			this.NominalPhaseToGroundVoltageControl.Increment = new decimal(new int[] { 10, 0, 0, 0 });
			this.NominalPhaseToGroundVoltageControl.Location = new Point(240, 224);
			this.NominalPhaseToGroundVoltageControl.Maximum = new decimal(new int[] { 50000, 0, 0, 0 });
			this.NominalPhaseToGroundVoltageControl.Name = "NominalPhaseToGroundVoltageControl";
			this.NominalPhaseToGroundVoltageControl.Size = new Size(100, 20);
			this.NominalPhaseToGroundVoltageControl.TabIndex = 2;
			// 
			// radLabel4
			// 
			this.radLabel4.Location = new Point(12, 256);
			this.radLabel4.Name = "radLabel4";
			this.radLabel4.Size = new Size(80, 18);
			this.radLabel4.TabIndex = 3;
			this.radLabel4.Text = "Logging level:";
			// 
			// loggingLevelDropDownList
			// 
			foreach (string level in Enum.GetNames(typeof(TaltaTecTrace.TraceMessageLevel)))
			{
				this.loggingLevelDropDownList.Items.Add(level);
			}
			this.loggingLevelDropDownList.Location = new Point(240, 254);
			this.loggingLevelDropDownList.Name = "loggingLevelDropDownList";
			this.loggingLevelDropDownList.Size = new Size(100, 20);
			this.loggingLevelDropDownList.TabIndex = 4;
			// 
			// rememberedRadiosLabel
			// 
			this.rememberedRadiosLabel.Location = new Point(12, 286);
			this.rememberedRadiosLabel.Name = "rememberedRadiosLabel";
			this.rememberedRadiosLabel.Size = new Size(220, 18);
			this.rememberedRadiosLabel.TabIndex = 5;
			this.rememberedRadiosLabel.Text = "0 radio instruments remembered";
			// 
			// clearRememberedRadiosButton
			// 
			this.clearRememberedRadiosButton.Location = new Point(240, 284);
			this.clearRememberedRadiosButton.Name = "clearRememberedRadiosButton";
			this.clearRememberedRadiosButton.Size = new Size(100, 24);
			this.clearRememberedRadiosButton.TabIndex = 6;
			this.clearRememberedRadiosButton.Text = "Forget them";
			this.clearRememberedRadiosButton.Click += new EventHandler(this.clearRememberedRadiosButton_Click);
			// 
			// resetButton
			// 
			this.resetButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.resetButton.Location = new Point(12, 326);
			this.resetButton.Name = "resetButton";
			this.resetButton.Size = new Size(110, 24);
			this.resetButton.TabIndex = 7;
			this.resetButton.Text = "Reset";
			this.resetButton.Click += new EventHandler(this.resetButton_Click);
			// 
			// closeButton
			// 
			this.closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.closeButton.Location = new Point(346, 326);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new Size(110, 24);
			this.closeButton.TabIndex = 8;
			this.closeButton.Text = "Close";
			this.closeButton.Click += new EventHandler(this.closeButton_Click);
			// 
			// OkButton
			// 
			this.OkButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.OkButton.DialogResult = DialogResult.OK;
			this.OkButton.Location = new Point(462, 326);
			this.OkButton.Name = "OkButton";
			this.OkButton.Size = new Size(110, 24);
			this.OkButton.TabIndex = 9;
			this.OkButton.Text = "OK";
			this.OkButton.Click += new EventHandler(this.OkButton_Click);
			// 
			// OptionsForm
			// 
			this.AcceptButton = this.OkButton;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(584, 362);
			this.Controls.Add(this.radGroupBox1);
			this.Controls.Add(this.NominalPhaseToGroundVoltageTitleLabel);
			this.Controls.Add(this.NominalPhaseToGroundVoltageControl);
			this.Controls.Add(this.radLabel4);
			this.Controls.Add(this.loggingLevelDropDownList);
			this.Controls.Add(this.rememberedRadiosLabel);
			this.Controls.Add(this.clearRememberedRadiosButton);
			this.Controls.Add(this.resetButton);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.OkButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Options";
			this.FormClosing += new FormClosingEventHandler(this.OptionsForm_FormClosing);
			((ISupportInitialize)(this.radGroupBox1)).EndInit();
			this.radGroupBox1.ResumeLayout(false);
			((ISupportInitialize)(this.chartLineThicknessSpinEditor)).EndInit();
			((ISupportInitialize)(this.chartSplineTensionTrackBar)).EndInit();
			((ISupportInitialize)(this.NominalPhaseToGroundVoltageControl)).EndInit();
			((ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
