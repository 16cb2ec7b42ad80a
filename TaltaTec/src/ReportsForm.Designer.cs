namespace TaltaTec
{
    partial class ReportsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Telerik.WinControls.UI.CartesianArea cartesianArea1 = new Telerik.WinControls.UI.CartesianArea();
            Telerik.WinControls.UI.CategoricalAxis categoricalAxis1 = new Telerik.WinControls.UI.CategoricalAxis();
            Telerik.WinControls.UI.LinearAxis linearAxis1 = new Telerik.WinControls.UI.LinearAxis();
            Telerik.WinControls.UI.CategoricalAxis categoricalAxis2 = new Telerik.WinControls.UI.CategoricalAxis();
            Telerik.WinControls.UI.LinearAxis linearAxis2 = new Telerik.WinControls.UI.LinearAxis();
            Telerik.WinControls.UI.LineSeries lineSeries1 = new Telerik.WinControls.UI.LineSeries();
            Telerik.Charting.CategoricalDataPoint categoricalDataPoint1 = new Telerik.Charting.CategoricalDataPoint();
            Telerik.Charting.CategoricalDataPoint categoricalDataPoint2 = new Telerik.Charting.CategoricalDataPoint();
            Telerik.Charting.CategoricalDataPoint categoricalDataPoint3 = new Telerik.Charting.CategoricalDataPoint();
            Telerik.Charting.CategoricalDataPoint categoricalDataPoint4 = new Telerik.Charting.CategoricalDataPoint();
            Telerik.Charting.CategoricalDataPoint categoricalDataPoint5 = new Telerik.Charting.CategoricalDataPoint();
            Telerik.WinControls.UI.LineSeries lineSeries2 = new Telerik.WinControls.UI.LineSeries();
            Telerik.Charting.CategoricalDataPoint categoricalDataPoint6 = new Telerik.Charting.CategoricalDataPoint();
            Telerik.Charting.CategoricalDataPoint categoricalDataPoint7 = new Telerik.Charting.CategoricalDataPoint();
            Telerik.Charting.CategoricalDataPoint categoricalDataPoint8 = new Telerik.Charting.CategoricalDataPoint();
            Telerik.Charting.CategoricalDataPoint categoricalDataPoint9 = new Telerik.Charting.CategoricalDataPoint();
            Telerik.Charting.CategoricalDataPoint categoricalDataPoint10 = new Telerik.Charting.CategoricalDataPoint();
            Telerik.WinControls.UI.LineSeries lineSeries3 = new Telerik.WinControls.UI.LineSeries();
            Telerik.Charting.CategoricalDataPoint categoricalDataPoint11 = new Telerik.Charting.CategoricalDataPoint();
            Telerik.Charting.CategoricalDataPoint categoricalDataPoint12 = new Telerik.Charting.CategoricalDataPoint();
            Telerik.Charting.CategoricalDataPoint categoricalDataPoint13 = new Telerik.Charting.CategoricalDataPoint();
            Telerik.Charting.CategoricalDataPoint categoricalDataPoint14 = new Telerik.Charting.CategoricalDataPoint();
            Telerik.Charting.CategoricalDataPoint categoricalDataPoint15 = new Telerik.Charting.CategoricalDataPoint();
            Telerik.WinControls.UI.RadPrintWatermark radPrintWatermark1 = new Telerik.WinControls.UI.RadPrintWatermark();
            this.SessionSelectionPanel = new Telerik.WinControls.UI.RadCollapsiblePanel();
            this.SessionTreeView = new Telerik.WinControls.UI.RadTreeView();
            this.MainDisplayPanel = new Telerik.WinControls.UI.RadPanel();
            this.MainSplitContainer = new Telerik.WinControls.UI.RadSplitContainer();
            this.splitPanel1 = new Telerik.WinControls.UI.SplitPanel();
            this.MainChartView = new Telerik.WinControls.UI.RadChartView();
            this.trackballDetailsLabel = new Telerik.WinControls.UI.RadLabel();
            this.splitPanel2 = new Telerik.WinControls.UI.SplitPanel();
            this.MainRangeSelector = new Telerik.WinControls.UI.RadRangeSelector();
            this.radMenuItem1 = new Telerik.WinControls.UI.RadMenuItem();
            this.radMenuItem2 = new Telerik.WinControls.UI.RadMenuItem();
            this.radMenuItem3 = new Telerik.WinControls.UI.RadMenuItem();
            this.commandBarRowElement2 = new Telerik.WinControls.UI.CommandBarRowElement();
            this.commandBarRowElement3 = new Telerik.WinControls.UI.CommandBarRowElement();
            this.ReportPrinter = new Telerik.WinControls.UI.RadPrintDocument();
            this.topPanel = new Telerik.WinControls.UI.RadPanel();
            this.PrintButton = new Telerik.WinControls.UI.RadButton();
            this.logoPictureBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.SessionSelectionPanel)).BeginInit();
            this.SessionSelectionPanel.PanelContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SessionTreeView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MainDisplayPanel)).BeginInit();
            this.MainDisplayPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MainSplitContainer)).BeginInit();
            this.MainSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitPanel1)).BeginInit();
            this.splitPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MainChartView)).BeginInit();
            this.MainChartView.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackballDetailsLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitPanel2)).BeginInit();
            this.splitPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MainRangeSelector)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.topPanel)).BeginInit();
            this.topPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PrintButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // SessionSelectionPanel
            // 
            this.SessionSelectionPanel.AnimationInterval = 10;
            this.SessionSelectionPanel.AnimationType = Telerik.WinControls.UI.CollapsiblePanelAnimationType.Slide;
            this.SessionSelectionPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.SessionSelectionPanel.ExpandDirection = Telerik.WinControls.UI.RadDirection.Right;
            this.SessionSelectionPanel.HeaderText = "Report Options";
            this.SessionSelectionPanel.Location = new System.Drawing.Point(0, 95);
            this.SessionSelectionPanel.Name = "SessionSelectionPanel";
            this.SessionSelectionPanel.OwnerBoundsCache = new System.Drawing.Rectangle(0, 0, 150, 200);
            // 
            // SessionSelectionPanel.PanelContainer
            // 
            this.SessionSelectionPanel.PanelContainer.Controls.Add(this.SessionTreeView);
            this.SessionSelectionPanel.PanelContainer.Size = new System.Drawing.Size(261, 509);
            this.SessionSelectionPanel.Size = new System.Drawing.Size(296, 511);
            this.SessionSelectionPanel.TabIndex = 0;
            ((Telerik.WinControls.UI.RadCollapsiblePanelElement)(this.SessionSelectionPanel.GetChildAt(0))).ExpandDirection = Telerik.WinControls.UI.RadDirection.Right;
            ((Telerik.WinControls.UI.RadCollapsiblePanelElement)(this.SessionSelectionPanel.GetChildAt(0))).IsExpanded = true;
            ((Telerik.WinControls.UI.RadCollapsiblePanelElement)(this.SessionSelectionPanel.GetChildAt(0))).AnimationInterval = 10;
            ((Telerik.WinControls.UI.RadCollapsiblePanelElement)(this.SessionSelectionPanel.GetChildAt(0))).AnimationEasingType = Telerik.WinControls.RadEasingType.InOutBounce;
            ((Telerik.WinControls.UI.RadCollapsiblePanelElement)(this.SessionSelectionPanel.GetChildAt(0))).AnimationType = Telerik.WinControls.UI.CollapsiblePanelAnimationType.Slide;
            // 
            // SessionTreeView
            // 
            this.SessionTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SessionTreeView.EnableCodedUITests = true;
            this.SessionTreeView.Location = new System.Drawing.Point(0, 0);
            this.SessionTreeView.Name = "SessionTreeView";
            this.SessionTreeView.Size = new System.Drawing.Size(261, 509);
            this.SessionTreeView.SpacingBetweenNodes = -1;
            this.SessionTreeView.TabIndex = 1;
            this.SessionTreeView.Text = "radTreeView1";
            this.SessionTreeView.NodeCheckedChanged += new Telerik.WinControls.UI.TreeNodeCheckedEventHandler(this.SessionList_NodeCheckedChanged);
            this.SessionTreeView.CreateNodeElement += new Telerik.WinControls.UI.CreateTreeNodeElementEventHandler(this.SessionTreeView_CreateNodeElement);
            // 
            // MainDisplayPanel
            // 
            this.MainDisplayPanel.Controls.Add(this.MainSplitContainer);
            this.MainDisplayPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainDisplayPanel.Location = new System.Drawing.Point(296, 95);
            this.MainDisplayPanel.Name = "MainDisplayPanel";
            this.MainDisplayPanel.Size = new System.Drawing.Size(844, 511);
            this.MainDisplayPanel.TabIndex = 1;
            // 
            // MainSplitContainer
            // 
            this.MainSplitContainer.Controls.Add(this.splitPanel1);
            this.MainSplitContainer.Controls.Add(this.splitPanel2);
            this.MainSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainSplitContainer.Location = new System.Drawing.Point(0, 0);
            this.MainSplitContainer.Name = "MainSplitContainer";
            this.MainSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // 
            // 
            this.MainSplitContainer.RootElement.MinSize = new System.Drawing.Size(25, 25);
            this.MainSplitContainer.Size = new System.Drawing.Size(844, 511);
            this.MainSplitContainer.SplitterWidth = 8;
            this.MainSplitContainer.TabIndex = 3;
            this.MainSplitContainer.TabStop = false;
            // 
            // splitPanel1
            // 
            this.splitPanel1.Controls.Add(this.MainChartView);
            this.splitPanel1.Location = new System.Drawing.Point(0, 0);
            this.splitPanel1.Name = "splitPanel1";
            // 
            // 
            // 
            this.splitPanel1.RootElement.MinSize = new System.Drawing.Size(25, 25);
            this.splitPanel1.Size = new System.Drawing.Size(844, 397);
            this.splitPanel1.SizeInfo.AutoSizeScale = new System.Drawing.SizeF(0F, 0.2892644F);
            this.splitPanel1.SizeInfo.SplitterCorrection = new System.Drawing.Size(0, 161);
            this.splitPanel1.TabIndex = 0;
            this.splitPanel1.TabStop = false;
            // 
            // MainChartView
            // 
            cartesianArea1.GridDesign.DrawVerticalFills = false;
            cartesianArea1.ShowGrid = true;
            this.MainChartView.AreaDesign = cartesianArea1;
            categoricalAxis1.IsPrimary = true;
            categoricalAxis1.LabelRotationAngle = 300D;
            categoricalAxis1.Title = "";
            linearAxis1.AxisType = Telerik.Charting.AxisType.Second;
            linearAxis1.IsPrimary = true;
            linearAxis1.LabelRotationAngle = 300D;
            linearAxis1.MajorStep = 20D;
            linearAxis1.Title = "";
            categoricalAxis2.IsPrimary = true;
            categoricalAxis2.LabelRotationAngle = 300D;
            categoricalAxis2.Title = "";
            linearAxis2.AxisType = Telerik.Charting.AxisType.Second;
            linearAxis2.IsPrimary = true;
            linearAxis2.LabelRotationAngle = 300D;
            linearAxis2.Title = "";
            this.MainChartView.Axes.AddRange(new Telerik.WinControls.UI.Axis[] {
            categoricalAxis1,
            linearAxis1,
            categoricalAxis2,
            linearAxis2});
            this.MainChartView.BackColor = System.Drawing.Color.Transparent;
            this.MainChartView.Controls.Add(this.trackballDetailsLabel);
            this.MainChartView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainChartView.EnableCodedUITests = true;
            this.MainChartView.Location = new System.Drawing.Point(0, 0);
            this.MainChartView.Name = "MainChartView";
            lineSeries1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(142)))), ((int)(((byte)(196)))), ((int)(((byte)(65)))));
            lineSeries1.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(142)))), ((int)(((byte)(196)))), ((int)(((byte)(65)))));
            categoricalDataPoint1.Category = "A";
            categoricalDataPoint1.Label = 19D;
            categoricalDataPoint1.Value = 19D;
            categoricalDataPoint2.Category = "B";
            categoricalDataPoint2.Label = 25D;
            categoricalDataPoint2.Value = 25D;
            categoricalDataPoint3.Category = "C";
            categoricalDataPoint3.Label = 41D;
            categoricalDataPoint3.Value = 41D;
            categoricalDataPoint4.Category = "D";
            categoricalDataPoint4.Label = 96D;
            categoricalDataPoint4.Value = 96D;
            categoricalDataPoint5.Category = "E";
            categoricalDataPoint5.Label = 98D;
            categoricalDataPoint5.Value = 98D;
            lineSeries1.DataPoints.AddRange(new Telerik.Charting.DataPoint[] {
            categoricalDataPoint1,
            categoricalDataPoint2,
            categoricalDataPoint3,
            categoricalDataPoint4,
            categoricalDataPoint5});
            lineSeries1.HorizontalAxis = categoricalAxis1;
            lineSeries1.LabelAngle = 90D;
            lineSeries1.LabelDistanceToPoint = 15D;
            lineSeries1.Spline = true;
            lineSeries1.VerticalAxis = linearAxis1;
            lineSeries2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(27)))), ((int)(((byte)(157)))), ((int)(((byte)(222)))));
            lineSeries2.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(27)))), ((int)(((byte)(157)))), ((int)(((byte)(222)))));
            categoricalDataPoint6.Category = "A";
            categoricalDataPoint6.Label = 83D;
            categoricalDataPoint6.Value = 83D;
            categoricalDataPoint7.Category = "B";
            categoricalDataPoint7.Label = 58D;
            categoricalDataPoint7.Value = 58D;
            categoricalDataPoint8.Category = "C";
            categoricalDataPoint8.Label = 33D;
            categoricalDataPoint8.Value = 33D;
            categoricalDataPoint9.Category = "D";
            categoricalDataPoint9.Label = 21D;
            categoricalDataPoint9.Value = 21D;
            categoricalDataPoint10.Category = "E";
            categoricalDataPoint10.Label = 58D;
            categoricalDataPoint10.Value = 58D;
            lineSeries2.DataPoints.AddRange(new Telerik.Charting.DataPoint[] {
            categoricalDataPoint6,
            categoricalDataPoint7,
            categoricalDataPoint8,
            categoricalDataPoint9,
            categoricalDataPoint10});
            lineSeries2.HorizontalAxis = categoricalAxis1;
            lineSeries2.LabelAngle = 90D;
            lineSeries2.LabelDistanceToPoint = 15D;
            lineSeries2.Spline = true;
            lineSeries2.VerticalAxis = linearAxis1;
            lineSeries3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(151)))), ((int)(((byte)(0)))));
            lineSeries3.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(151)))), ((int)(((byte)(0)))));
            lineSeries3.CombineMode = Telerik.Charting.ChartSeriesCombineMode.Stack;
            categoricalDataPoint11.Category = "A";
            categoricalDataPoint11.Label = 100D;
            categoricalDataPoint11.Value = 100D;
            categoricalDataPoint12.Category = "B";
            categoricalDataPoint12.Label = 98D;
            categoricalDataPoint12.Value = 98D;
            categoricalDataPoint13.Category = "C";
            categoricalDataPoint13.Label = 99D;
            categoricalDataPoint13.Value = 99D;
            categoricalDataPoint14.Category = "D";
            categoricalDataPoint14.Label = 89D;
            categoricalDataPoint14.Value = 89D;
            categoricalDataPoint15.Category = "E";
            categoricalDataPoint15.Label = 100.03D;
            categoricalDataPoint15.Value = 100.03D;
            lineSeries3.DataPoints.AddRange(new Telerik.Charting.DataPoint[] {
            categoricalDataPoint11,
            categoricalDataPoint12,
            categoricalDataPoint13,
            categoricalDataPoint14,
            categoricalDataPoint15});
            lineSeries3.HorizontalAxis = categoricalAxis1;
            lineSeries3.LabelAngle = 90D;
            lineSeries3.LabelDistanceToPoint = 15D;
            lineSeries3.Spline = true;
            lineSeries3.VerticalAxis = linearAxis1;
            this.MainChartView.Series.AddRange(new Telerik.WinControls.UI.ChartSeries[] {
            lineSeries1,
            lineSeries2,
            lineSeries3});
            this.MainChartView.ShowLegend = true;
            this.MainChartView.ShowPanZoom = true;
            this.MainChartView.ShowTrackBall = true;
            this.MainChartView.Size = new System.Drawing.Size(844, 397);
            this.MainChartView.TabIndex = 1;
            // 
            // trackballDetailsLabel
            // 
            this.trackballDetailsLabel.AutoSize = false;
            this.trackballDetailsLabel.BackColor = System.Drawing.Color.DarkGray;
            this.trackballDetailsLabel.Dock = System.Windows.Forms.DockStyle.Right;
            this.trackballDetailsLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trackballDetailsLabel.Location = new System.Drawing.Point(788, 0);
            this.trackballDetailsLabel.Name = "trackballDetailsLabel";
            this.trackballDetailsLabel.Size = new System.Drawing.Size(56, 397);
            this.trackballDetailsLabel.TabIndex = 0;
            this.trackballDetailsLabel.TextWrap = false;
            this.trackballDetailsLabel.Visible = false;
            // 
            // splitPanel2
            // 
            this.splitPanel2.Controls.Add(this.MainRangeSelector);
            this.splitPanel2.Location = new System.Drawing.Point(0, 405);
            this.splitPanel2.Name = "splitPanel2";
            // 
            // 
            // 
            this.splitPanel2.RootElement.MinSize = new System.Drawing.Size(25, 25);
            this.splitPanel2.Size = new System.Drawing.Size(844, 106);
            this.splitPanel2.SizeInfo.AutoSizeScale = new System.Drawing.SizeF(0F, -0.2892644F);
            this.splitPanel2.SizeInfo.SplitterCorrection = new System.Drawing.Size(0, -232);
            this.splitPanel2.TabIndex = 1;
            this.splitPanel2.TabStop = false;
            // 
            // MainRangeSelector
            // 
            this.MainRangeSelector.AssociatedControl = this.MainChartView;
            this.MainRangeSelector.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainRangeSelector.EnableCodedUITests = true;
            this.MainRangeSelector.EndRange = 40F;
            this.MainRangeSelector.Location = new System.Drawing.Point(0, 0);
            this.MainRangeSelector.Name = "MainRangeSelector";
            this.MainRangeSelector.Size = new System.Drawing.Size(844, 106);
            this.MainRangeSelector.StartRange = 0F;
            this.MainRangeSelector.TabIndex = 1;
            // 
            // radMenuItem1
            // 
            this.radMenuItem1.AccessibleDescription = "Save as PDF...";
            this.radMenuItem1.AccessibleName = "Save as PDF...";
            this.radMenuItem1.Name = "radMenuItem1";
            this.radMenuItem1.Text = "Save as PDF...";
            // 
            // radMenuItem2
            // 
            this.radMenuItem2.AccessibleDescription = "Save as Excel...";
            this.radMenuItem2.AccessibleName = "Save as Excel...";
            this.radMenuItem2.Name = "radMenuItem2";
            this.radMenuItem2.Text = "Save as Excel...";
            // 
            // radMenuItem3
            // 
            this.radMenuItem3.AccessibleDescription = "Save as HTML...";
            this.radMenuItem3.AccessibleName = "Save as HTML...";
            this.radMenuItem3.Name = "radMenuItem3";
            this.radMenuItem3.Text = "Save as HTML...";
            // 
            // commandBarRowElement2
            // 
            this.commandBarRowElement2.MinSize = new System.Drawing.Size(25, 25);
            // 
            // commandBarRowElement3
            // 
            this.commandBarRowElement3.MinSize = new System.Drawing.Size(25, 25);
            // 
            // ReportPrinter
            // 
            this.ReportPrinter.AssociatedObject = this.MainChartView;
            this.ReportPrinter.DocumentName = "TaltaTec Instrument Report";
            this.ReportPrinter.FooterFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ReportPrinter.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ReportPrinter.Watermark = radPrintWatermark1;
            // 
            // topPanel
            // 
            this.topPanel.BackColor = System.Drawing.Color.Transparent;
            this.topPanel.Controls.Add(this.PrintButton);
            this.topPanel.Controls.Add(this.logoPictureBox);
            this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.topPanel.Location = new System.Drawing.Point(0, 0);
            this.topPanel.Name = "topPanel";
            this.topPanel.Size = new System.Drawing.Size(1140, 95);
            this.topPanel.TabIndex = 5;
            ((Telerik.WinControls.Primitives.FillPrimitive)(this.topPanel.GetChildAt(0).GetChildAt(0))).BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(110)))), ((int)(((byte)(0)))), ((int)(((byte)(68)))));
            ((Telerik.WinControls.Primitives.FillPrimitive)(this.topPanel.GetChildAt(0).GetChildAt(0))).BackColor3 = System.Drawing.Color.FromArgb(((int)(((byte)(93)))), ((int)(((byte)(12)))), ((int)(((byte)(62)))));
            ((Telerik.WinControls.Primitives.FillPrimitive)(this.topPanel.GetChildAt(0).GetChildAt(0))).BackColor4 = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            ((Telerik.WinControls.Primitives.FillPrimitive)(this.topPanel.GetChildAt(0).GetChildAt(0))).NumberOfColors = 4;
            ((Telerik.WinControls.Primitives.FillPrimitive)(this.topPanel.GetChildAt(0).GetChildAt(0))).GradientStyle = Telerik.WinControls.GradientStyles.Linear;
            ((Telerik.WinControls.Primitives.FillPrimitive)(this.topPanel.GetChildAt(0).GetChildAt(0))).GradientPercentage = 0F;
            ((Telerik.WinControls.Primitives.FillPrimitive)(this.topPanel.GetChildAt(0).GetChildAt(0))).GradientPercentage2 = 0.333F;
            ((Telerik.WinControls.Primitives.FillPrimitive)(this.topPanel.GetChildAt(0).GetChildAt(0))).ForeColor = System.Drawing.Color.Black;
            ((Telerik.WinControls.Primitives.FillPrimitive)(this.topPanel.GetChildAt(0).GetChildAt(0))).BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(110)))), ((int)(((byte)(0)))), ((int)(((byte)(68)))));
            // 
            // PrintButton
            // 
            this.PrintButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PrintButton.EnableCodedUITests = true;
            this.PrintButton.Location = new System.Drawing.Point(1014, 53);
            this.PrintButton.Name = "PrintButton";
            this.PrintButton.Size = new System.Drawing.Size(110, 24);
            this.PrintButton.TabIndex = 3;
            this.PrintButton.Text = "Print...";
            this.PrintButton.Click += new System.EventHandler(this.PrintButton_Click);
            // 
            // logoPictureBox
            // 
            this.logoPictureBox.BackColor = System.Drawing.Color.Transparent;
            this.logoPictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.logoPictureBox.Cursor = System.Windows.Forms.Cursors.Default;
            this.logoPictureBox.ErrorImage = null;
            this.logoPictureBox.Image = global::TaltaTec.Properties.Resources.Common_Logo;
            this.logoPictureBox.Location = new System.Drawing.Point(10, 18);
            this.logoPictureBox.Margin = new System.Windows.Forms.Padding(0);
            this.logoPictureBox.Name = "logoPictureBox";
            this.logoPictureBox.Size = new System.Drawing.Size(229, 59);
            this.logoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.logoPictureBox.TabIndex = 2;
            this.logoPictureBox.TabStop = false;
            // 
            // ReportsForm
            // 
            this.ClientSize = new System.Drawing.Size(1140, 606);
            this.Controls.Add(this.MainDisplayPanel);
            this.Controls.Add(this.SessionSelectionPanel);
            this.Controls.Add(this.topPanel);
            this.MinimumSize = new System.Drawing.Size(773, 377);
            this.Name = "ReportsForm";
            // 
            // 
            // 
            this.RootElement.ApplyShapeToControl = true;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Reports";
            this.Load += new System.EventHandler(this.ReportsForm_Load);
            this.SessionSelectionPanel.PanelContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.SessionSelectionPanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SessionTreeView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MainDisplayPanel)).EndInit();
            this.MainDisplayPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.MainSplitContainer)).EndInit();
            this.MainSplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitPanel1)).EndInit();
            this.splitPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.MainChartView)).EndInit();
            this.MainChartView.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trackballDetailsLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitPanel2)).EndInit();
            this.splitPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.MainRangeSelector)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.topPanel)).EndInit();
            this.topPanel.ResumeLayout(false);
            this.topPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PrintButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Telerik.WinControls.UI.RadCollapsiblePanel SessionSelectionPanel;
        private Telerik.WinControls.UI.RadPanel MainDisplayPanel;
        private Telerik.WinControls.UI.RadRangeSelector MainRangeSelector;
        private Telerik.WinControls.UI.RadSplitContainer MainSplitContainer;
        private Telerik.WinControls.UI.SplitPanel splitPanel1;
        private Telerik.WinControls.UI.SplitPanel splitPanel2;
        private Telerik.WinControls.UI.RadMenuItem radMenuItem1;
        private Telerik.WinControls.UI.RadMenuItem radMenuItem2;
        private Telerik.WinControls.UI.RadMenuItem radMenuItem3;
        private Telerik.WinControls.UI.CommandBarRowElement commandBarRowElement2;
        private Telerik.WinControls.UI.CommandBarRowElement commandBarRowElement3;
        private Telerik.WinControls.UI.RadChartView MainChartView;
        private Telerik.WinControls.UI.RadTreeView SessionTreeView;
        private Telerik.WinControls.UI.RadPrintDocument ReportPrinter;
        private Telerik.WinControls.UI.RadPanel topPanel;
        private System.Windows.Forms.PictureBox logoPictureBox;
        private Telerik.WinControls.UI.RadButton PrintButton;
        private Telerik.WinControls.UI.RadLabel trackballDetailsLabel;
    }
}
