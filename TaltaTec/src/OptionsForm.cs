using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using TaltaTec.Common;
using TaltaTec.Properties;
using Telerik.Charting;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace TaltaTec
{
	/// <summary>
	/// Program options window.
	/// </summary>
	/// <seealso cref="TaltaTec.Common.TaltaTecConfiguration" />
	public partial class OptionsForm : RadForm
	{
		private System.ComponentModel.IContainer components;
		private RadButton OkButton;
		private RadSpinEditor chartLineThicknessSpinEditor;
		private RadTrackBar chartSplineTensionTrackBar;
		private RadChartView exampleChartView;
		private RadGroupBox radGroupBox1;
		private RadDropDownList loggingLevelDropDownList;
		private RadSpinEditor NominalPhaseToGroundVoltageControl;
		private RadLabel radLabel2;
		private RadLabel chartSplineTensionValueLabel;
		private RadLabel radLabel4;
		private RadLabel SplineTensionValueLabel;
		private RadButton closeButton;
		private RadButton resetButton;
		private RadButton clearRememberedRadiosButton;
		private RadLabel rememberedRadiosLabel;
		private RadLabel NominalPhaseToGroundVoltageTitleLabel;

		private readonly CartesianArea cartesianArea2 = new CartesianArea();
		private readonly CategoricalAxis categoricalAxis2 = new CategoricalAxis();
		private readonly LineSeries lineSeries2 = new LineSeries();
		private readonly LinearAxis linearAxis2 = new LinearAxis();

		/// <summary>
		/// Initializes a new instance of the <see cref="OptionsForm"/> class.
		/// </summary>
		public OptionsForm()
		{
			InitializeComponent();

			// Hidden controls are still read and written, so their stored values pass through
			// unchanged.
			NominalPhaseToGroundVoltageTitleLabel.Visible = NominalPhaseToGroundVoltageControl.Visible = !Program.SteelheadOnly;
			SplineTensionValueLabel.Visible = chartSplineTensionValueLabel.Visible = chartSplineTensionTrackBar.Visible = !Program.SteelheadOnly;

			// The chart must be built before ReadOptions, because loading values into the controls
			// can raise their ValueChanged handlers, which redraw the series.
			InitializeExampleChart();
			ReadOptions();
			// This is an explicit redraw, because ValueChanged does not fire when a loaded value
			// equals the control's current value.
			UpdateExampleChart();
		}

		/// <summary>
		/// Creates a single sample point for the example chart.
		/// </summary>
		private static CategoricalDataPoint CreateExamplePoint(string category, double value)
		{
			var point = new CategoricalDataPoint();
			point.Category = category;
			point.Label = value;
			point.Value = value;
			return point;
		}

		/// <summary>
		/// Sets up the axes, the sample data and the line series of the example chart.
		/// </summary>
		private void InitializeExampleChart()
		{
			cartesianArea2.ShowGrid = true;
			exampleChartView.AreaDesign = cartesianArea2;

			categoricalAxis2.IsPrimary = true;
			categoricalAxis2.LabelRotationAngle = 300d;
			categoricalAxis2.ShowLabels = false;
			categoricalAxis2.Title = string.Empty;

			linearAxis2.AxisType = AxisType.Second;
			linearAxis2.IsPrimary = true;
			linearAxis2.LabelRotationAngle = 300d;
			linearAxis2.MajorStep = 10d;
			linearAxis2.ShowLabels = false;
			linearAxis2.Title = string.Empty;

			exampleChartView.Axes.AddRange(new Axis[] { categoricalAxis2, linearAxis2 });
			exampleChartView.Location = new Point(255, 14);
			exampleChartView.Margin = new Padding(0);
			exampleChartView.Name = "exampleChartView";

			var seriesColor = Color.FromArgb(17, 113, 202);
			lineSeries2.BackColor = seriesColor;
			lineSeries2.BorderColor = seriesColor;
			// These are fixed sample values with enough swing to make the smoothing and thickness
			// visible.
			lineSeries2.DataPoints.AddRange(new DataPoint[]
			{
				CreateExamplePoint("A", 62d),
				CreateExamplePoint("B", 16d),
				CreateExamplePoint("C", 96d),
				CreateExamplePoint("D", 22d),
				CreateExamplePoint("E", 42d)
			});
			lineSeries2.HorizontalAxis = categoricalAxis2;
			lineSeries2.LabelAngle = 90d;
			lineSeries2.LabelDistanceToPoint = 15d;
			lineSeries2.Spline = true;
			lineSeries2.VerticalAxis = linearAxis2;

			exampleChartView.Series.AddRange(new ChartSeries[] { lineSeries2 });
		}

		private float CurrentlySelectedSplineTension
		{
			// The track bar holds the tension times 100, so a stored tension of 0.5 sits at
			// position 50 and reads back as 0.5.
			get { return chartSplineTensionTrackBar.Value/100f; }
			set { chartSplineTensionTrackBar.Value = value*100f; }
		}

		private int CurrentlySelectedLineThickness
		{
			// The decimal from the spin editor is truncated, so 2.7 becomes 2.
			get { return (int) chartLineThicknessSpinEditor.Value; }
			set { chartLineThicknessSpinEditor.Value = value; }
		}

		/// <summary>
		/// Updates the display of how many radio instruments are remembered, and
		/// shows the button for forgetting them only when there are any.
		/// </summary>
		private void UpdateRememberedRadiosUi()
		{
			// A missing list counts as zero remembered instruments, which hides the clear button.
			var count = RadioInstrument.KnownRadioInstruments != null
				? RadioInstrument.KnownRadioInstruments.Count
				: 0;
			rememberedRadiosLabel.Text = string.Format(Resources.OptionsForm__0__radio_instruments_remembered, count);
			clearRememberedRadiosButton.Visible = count > 0;
		}

		/// <summary>
		/// Reads all of the configuration options and populates the options window.
		/// </summary>
		private void ReadOptions()
		{
			CurrentlySelectedLineThickness = Settings.Default.ChartLineThickness;
			CurrentlySelectedSplineTension = Settings.Default.ChartSplineTension;
			NominalPhaseToGroundVoltageControl.Value = (decimal) TaltaTecConfiguration.NominalPhaseToGroundVoltage;
			// The drop-down item order must match the numeric values of TraceMessageLevel, since
			// the index is cast straight to and from the enum.
			loggingLevelDropDownList.SelectedIndex = (int) TaltaTecTrace.CurrentMessageLevel;
			UpdateRememberedRadiosUi();
		}

		/// <summary>
		/// Writes all the options to the configuration.
		/// </summary>
		private void WriteOptions()
		{
			Settings.Default.ChartLineThickness = CurrentlySelectedLineThickness;
			Settings.Default.ChartSplineTension = CurrentlySelectedSplineTension;
			TaltaTecConfiguration.NominalPhaseToGroundVoltage = (double) NominalPhaseToGroundVoltageControl.Value;
			// A SelectedIndex of -1 (nothing selected) would be cast to a level as well.
			TaltaTecTrace.CurrentMessageLevel = (TaltaTecTrace.TraceMessageLevel) loggingLevelDropDownList.SelectedIndex;
			Settings.Default.Save();
		}

		/// <summary>
		/// Checks to see if any of the options have changed.
		/// </summary>
		/// <returns><c>true</c> if any options appear to have been changed by the user, or <c>false</c> if there are no changes in the options.</returns>
		private bool OptionsChanged()
		{
			var lineThicknessChanged = Settings.Default.ChartLineThickness != CurrentlySelectedLineThickness;
			// This is an exact comparison, so the round trip through the track bar's scaling must
			// not alter the value, or closing would prompt even without edits.
			var splineTensionChanged = Settings.Default.ChartSplineTension.CompareTo(CurrentlySelectedSplineTension) != 0;
			var nominalVoltageChanged = TaltaTecConfiguration.NominalPhaseToGroundVoltage.CompareTo((double) NominalPhaseToGroundVoltageControl.Value) != 0;
			var loggingChanged = loggingLevelDropDownList.SelectedIndex != (int) TaltaTecTrace.CurrentMessageLevel;

			return lineThicknessChanged || splineTensionChanged || nominalVoltageChanged || loggingChanged;
		}

		/// <summary>
		/// Updates the example chart to use any new line thickness or spline tension selections from the form.
		/// </summary>
		private void UpdateExampleChart()
		{
			lineSeries2.SplineTension = CurrentlySelectedSplineTension;
			lineSeries2.BorderWidth = CurrentlySelectedLineThickness;
			exampleChartView.Update();
		}

		private void chartSplineTensionTrackBar_ValueChanged(object sender, EventArgs e)
		{
			// The invariant culture keeps a '.' decimal separator whatever the user's locale.
			chartSplineTensionValueLabel.Text = CurrentlySelectedSplineTension.ToString(CultureInfo.InvariantCulture);
			UpdateExampleChart();
		}

		private void chartLineThicknessSpinEditor_ValueChanged(object sender, EventArgs e)
		{
			UpdateExampleChart();
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			WriteOptions();
		}

		private void closeButton_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void resetButton_Click(object sender, EventArgs e)
		{
			// ReadOptions then reloads every control, including the voltage and logging level,
			// which are not read from Settings.
			Settings.Default.Reset();
			ReadOptions();
		}

		private void OptionsForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// After OK has written the options, nothing differs any more and no prompt appears.
			// Answering No closes without saving; the close is never cancelled.
			if (OptionsChanged() && RadMessageBox.Show(Resources.OptionsForm_You_have_changed_some_options__Would_you_like_to_save_those_changes_, Resources.OptionsForm_Save_Options, MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				WriteOptions();
			}
		}

		private void clearRememberedRadiosButton_Click(object sender, EventArgs e)
		{
			// The list is emptied in place, so every holder of this list sees it empty.
			if (RadioInstrument.KnownRadioInstruments != null)
			{
				RadioInstrument.KnownRadioInstruments.Clear();
			}
			UpdateRememberedRadiosUi();
		}

		/// <summary>
		/// Releases the components owned by the form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components is null when the designer added no container-held components.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
