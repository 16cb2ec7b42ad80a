/*
 * Shows one reusable reports window that plots recorded instrument sessions as line series over
 * time and lets the user pick which series to show from a check-box tree. The static AddSession
 * and RemoveSession create the window on demand and pass each RecorderReadings to CreateSession.
 * CreateSession builds one LineSeries per measured quantity, samples the readings into chart
 * points and records a ReportSession, and AddSession then adds a tree node whose child Names equal
 * the series keys. Ticking tree nodes runs UpdateDisplayedCharts, which adds or removes series
 * from MainChartView. The trackball handler writes hovered values into the tree and a side label,
 * while nested renderer, palette, formatter and tree-element classes customise drawing. A user
 * close only hides the form; CloseReportsForm detaches that behaviour so the form really closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using JetBrains.Annotations;
using Telerik.Charting;
using Telerik.WinControls;
using Telerik.WinControls.Paint;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.UI;
using SLP = TaltaTec.Protocol.SLAP;
using Timer = System.Windows.Forms.Timer;

namespace TaltaTec
{
    public partial class ReportsForm : RadForm
    {
        #region Constants

        /// <summary>
        /// Dictionary keys for the SLP-family series in ReportSession.Series. The same strings
        /// become the Name of the tree subnodes, so SeriesToTreeNode, ChangeSeriesDisplayState and
        /// CustomContentElement can get from a node to its series by name; key and node name change
        /// together because both read these constants.
        /// </summary>
        private const string AmpsSeriesName = "AMPS";
        private const string KvarsSeriesName = "KVARS";
        private const string PowerFactorSeriesName = "POWERFACTOR";
        private const string KwhSeriesName = "KWH";

        /// <summary>
        /// Keys for the five TMS series, spelled like the TmsReading properties whose values
        /// AddNewLiveChartReading plots into them. Like the SLP keys, they double as subnode Names.
        /// </summary>
        private const string TmsVoltageSeriesName = "RmsVoltageChannel";
        private const string TmsCurrentASeriesName = "RmsCurrentChannelA";
        private const string TmsCurrentBSeriesName = "RmsCurrentChannelB";
        private const string TmsEnergyASeriesName = "ActiveEnergyChannelA";
        private const string TmsEnergyBSeriesName = "ActiveEnergyChannelB";

        /// <summary>
        /// Name given to every top-level session node; NodeToDisplayName uses it to recognise a
        /// root and show the instrument name from its Tag.
        /// </summary>
        private const string RootNodeName = "SESSIONROOT";

        /// <summary>
        /// Target number of plotted points per session. GetSampleRate turns it into an integer
        /// stride, so the real count can come out anywhere up to about twice this value.
        /// </summary>
        private const int MaximumDataPoints = 500;
        /// <summary>
        /// Upper bound on tick marks for the shared date-time axis created in CreateSession.
        /// </summary>
        private const int MaximumTimestampTicks = 10;

        #endregion
        #region Constructors

        /// <summary>
        /// The one live form, shared by all static entry points. CreateInstance sets it under
        /// LockThis, and the FormClosed handler clears it.
        /// </summary>
        private static volatile ReportsForm instance;
        /// <summary>
        /// Set by CloseReportsForm and not cleared anywhere in this class. After it is set,
        /// ShowReportsForm, AddSession and RemoveSession return at once.
        /// </summary>
        private static volatile bool isClosed;
        /// <summary>
        /// Guards creation and closing of instance across threads.
        /// </summary>
        private static readonly object LockThis = new object();

        /// <summary>
        /// Axes created lazily by the first CreateSession call and reused by every later session,
        /// so all sessions share one time scale and one pair of value scales.
        /// </summary>
        private DateTimeContinuousAxis horizontalAxis;
        private LinearAxis verticalAxisA;
        private LinearAxis verticalAxisB;

        /// <summary>
        /// Every session that has been charted; GetSession searches it and RemoveSession deletes
        /// from it.
        /// </summary>
        private readonly List<ReportSession> reportSessions = new List<ReportSession>();
        /// <summary>
        /// These start at the opposite extremes, so the first session's first and last timestamps
        /// always replace them.
        /// </summary>
        private DateTime earliestDate = DateTime.MaxValue;
        private DateTime latestDate = DateTime.MinValue;

        /// <summary>
        /// Private so the form is built only through CreateInstance. It replaces the designer
        /// defaults with runtime chart behaviour before any session is added.
        /// </summary>
        private ReportsForm()
        {
            this.InitializeComponent();

            // Borrows the icon of the instrument display form when that instance exists; the
            // null-conditional assigns null otherwise.
            this.Icon = InstrumentDisplayForm.GetInstance?.Icon;

            // Custom palette holding the combined colours of three built-in palettes, so more
            // series get distinct colours before any repeat.
            this.MainChartView.Area.View.Palette = new ReportsFormPalette();

            // Drops the three sample series built in InitializeComponent, so only session data is
            // plotted.
            this.MainChartView.Series.Clear();

            // Custom trackball whose GetPointText copes with points that lack a Presenter; its
            // popup is drawn white on black.
            MyChartTrackballController controller = new MyChartTrackballController();
            controller.Element.BackColor = Color.Black;
            controller.Element.BackColor2 = Color.Black;
            controller.Element.BackColor3 = Color.Black;
            controller.Element.BackColor4 = Color.Black;
            controller.Element.ForeColor = Color.White;

            // The handler supplies the popup text and also fills the tree nodes and
            // trackballDetailsLabel with the hovered values.
            controller.TextNeeded += this.TrackBallControllerOnTextNeeded;

            this.MainChartView.Controllers.Add(controller);

            // The tree, with its colour boxes, acts as the legend, so the chart's own legend is
            // hidden.
            this.MainChartView.ShowLegend = false;
            // When the pointer leaves the chart, the per-node values written by the trackball
            // handler are blanked so old numbers do not stay in the tree.
            this.MainChartView.MouseLeave += (sender, args) =>
            {
                ClearNodeValueStrings(this.SessionTreeView.Nodes);
            };
            // Suppresses the chart's built-in context menu on every right click.
            this.MainChartView.ContextMenuOpening += (sender, args) => { args.Cancel = true; };
            // Swaps in CustomCartesianRenderer so that MyAxisLabelDrawPart draws the axis labels.
            this.MainChartView.CreateRenderer += this.MainChartView_CreateRenderer;

            // Grid with horizontal fill bands and dash-dot lines.
            CartesianArea area = this.MainChartView.GetArea<CartesianArea>();
            area.ShowGrid = true;
            CartesianGrid grid = area.GetGrid<CartesianGrid>();
            grid.DrawHorizontalFills = true;
            grid.BorderDashStyle = DashStyle.DashDot;

            // The range selector drives the visible window of this chart; the designer sets the
            // same link.
            this.MainRangeSelector.AssociatedControl = this.MainChartView;

            // Subscribes so that line thickness and spline tension changes apply to series already
            // on the chart.
            Properties.Settings.Default.PropertyChanged += this.HandleSettingsChange;
        }

        /// <exception cref="ArgumentNullException"><paramref name="nodes"/> is <see langword="null" />.</exception>
        private static void ClearNodeValueStrings([NotNull] IEnumerable<RadTreeNode> nodes)
        {
            // Recursively blanks Text on every node at every depth, covering session roots and
            // series subnodes alike.
            if (nodes == null)
            {
                throw new ArgumentNullException(nameof(nodes));
            }

            foreach (RadTreeNode node in nodes)
            {
                node.Text = string.Empty;

                if (node.Nodes != null)
                {
                    ClearNodeValueStrings(node.Nodes);
                }
            }
        }

        #endregion
        #region Event Handlers

        /// <summary>
        /// Cartesian renderer that behaves like the stock one except that, after base
        /// initialisation, every axis label draw part is replaced.
        /// </summary>
        public class CustomCartesianRenderer : CartesianRenderer
        {
            public CustomCartesianRenderer(CartesianArea area)
                : base(area)
            {
            }

            protected override void Initialize()
            {
                base.Initialize();

                // Walks DrawParts by index so each AxisLabelDrawPart is replaced in place and
                // every other part keeps its drawing order.
                for (int index = 0; index < base.DrawParts.Count; index++)
                {
                    AxisLabelDrawPart labelPart = base.DrawParts[index] as AxisLabelDrawPart;
                    if (labelPart == null)
                    {
                        continue;
                    }

                    // The replacement keeps the same axis element and this renderer, so only label
                    // painting changes.
                    base.DrawParts[index] = new MyAxisLabelDrawPart(labelPart.Element, this);
                }
            }
        }

        /// <summary>
        /// Label draw part that paints only labels lying inside the axis slot widened by one text
        /// line, using each label's own fill, border and colour.
        /// </summary>
        public class MyAxisLabelDrawPart : AxisLabelDrawPart
        {
            public MyAxisLabelDrawPart(Axis axis, CartesianRenderer renderer)
                : base(axis, renderer)
            {
            }

            protected override void DrawNoneAndMultiLineLabelElements()
            {
                // This code needs to be updated when Telerik changes the logic of this method.
                Axis owner = base.Element;
                // Reads the axis's non-public Model property and its LayoutSlot by reflection,
                // since Axis does not expose the slot publicly. GetProperty returns null when a
                // name is not found, so a renamed member makes the next call throw.
                object model = owner.GetType().GetProperty("Model", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner, null);
                RadRect layoutSlot = (RadRect)model.GetType().GetProperty("LayoutSlot", BindingFlags.Public | BindingFlags.Instance).GetValue(model, null);

                // With labels hidden or no children there is nothing to paint. This check comes
                // after the reflection lookups, so those lookups run even for hidden axes.
                if (!base.Element.ShowLabels || base.Element.Children.Count == 0)
                {
                    return;
                }

                // The surface is used here only as a GDI+ Graphics; any other surface leaves gr
                // null, which the check below reports.
                Graphics gr = (base.Renderer.Surface as Graphics);
                RadGdiGraphics radGraphics = new RadGdiGraphics(gr);

                // Shifts the axis slot by the current pan offset so it lines up with the label
                // slots, which are shifted the same way below.
                layoutSlot.X += this.ViewportOffsetX;
                layoutSlot.Y += this.ViewportOffsetY;
                if (gr == null)
                {
                    throw new TaltaTecUnexpectedNullValueException("gr");
                }

                // Measures one character height and grows the slot by it, half above and half
                // below. For a 14-pixel font the slot starts 7 pixels higher and ends 7 pixels
                // lower, so labels centred on the end ticks still pass the containment test.
                SizeF size = gr.MeasureString("W", base.Element.Font);
                layoutSlot.Y -= size.Height / 2;
                layoutSlot.Height += size.Height;
                // Only visible AxisLabelElement children with non-empty text are painted.
                foreach (UIChartElement element in base.Element.Children)
                {
                    AxisLabelElement labelElement = element as AxisLabelElement;
                    if ((labelElement == null) ||
                        String.IsNullOrEmpty(labelElement.Text) ||
                        (labelElement.IsVisible == false))
                    {
                        continue;
                    }

                    // Raises the axis label formatting event for each label before it is measured
                    // and painted, so formatting handlers can change its text or style.
                    labelElement.OnAxisLabelFormatting(new ChartAxisLabelFormattingEventArgs(labelElement));
                    RadRect labelLayoutSlot = labelElement.GetLayoutSlot();
                    // Moves label slots into view space: first the pan offset for Cartesian axes,
                    // then the plot origin along X for axes of type First, such as the date-time
                    // axis, and along Y for the value axes.
                    if (base.Element != null)
                    {
                        if (base.Element is CartesianAxis)
                        {
                            labelLayoutSlot.X += this.ViewportOffsetX;
                            labelLayoutSlot.Y += this.ViewportOffsetY;
                        }
                        if (base.Element.AxisType == AxisType.First)
                        {
                            labelLayoutSlot.X += ((IChartView)base.Element.View).PlotOriginX;
                        }
                        else
                        {
                            labelLayoutSlot.Y += ((IChartView)base.Element.View).PlotOriginY;
                        }
                    }
                    RectangleF destRect = ChartRenderer.ToRectangleF(labelLayoutSlot);
                    // A label not fully inside the widened axis slot is skipped rather than
                    // clipped, so a label that is partly scrolled out disappears whole.
                    if (!ChartRenderer.ToRectangleF(layoutSlot).Contains(destRect))
                    {
                        continue;
                    }
                    // Paint order is background shape, then fill, then border, then text, so the
                    // text sits on top of the label's own visuals.
                    RadImageShape backgroundShape = labelElement.BackgroundShape;
                    if (backgroundShape != null)
                    {
                        backgroundShape.Paint((Graphics)radGraphics.UnderlayGraphics, destRect);
                    }
                    FillPrimitiveImpl fillImpl = new FillPrimitiveImpl(labelElement, null);
                    fillImpl.PaintFill(radGraphics, 0, SizeF.Empty, destRect);
                    BorderPrimitiveImpl borderImpl = new BorderPrimitiveImpl(labelElement, null);
                    borderImpl.PaintBorder(radGraphics, 0, SizeF.Empty, destRect);
                    // One brush is created and disposed per label, coloured from that label's
                    // ForeColor.
                    using (Brush stringBrush = new SolidBrush(labelElement.ForeColor))
                    {
                        gr.DrawString(labelElement.Text, labelElement.Font, stringBrush, destRect.Location);
                    }
                }
            }
        }

        /// <summary>
        /// The chart calls this whenever it builds a renderer for its area; the custom renderer is
        /// handed back in place of the default.
        /// </summary>
        private void MainChartView_CreateRenderer(object sender, ChartViewCreateRendererEventArgs e)
        {
            e.Renderer = new CustomCartesianRenderer(e.Area as CartesianArea);
        }

        /// <exception cref="ArgumentNullException"><paramref name="series"/> is <see langword="null" />.</exception>
        [CanBeNull]
        private RadTreeNode SeriesToTreeNode([NotNull] ChartSeries series)
        {
            // Maps a chart series back to the tree subnode that controls it. It scans each session
            // root, then each subnode, comparing by reference the series stored under the
            // subnode's Name, and returns null when no session owns the series.
            if (series == null)
            {
                throw new ArgumentNullException(nameof(series));
            }

            // Find the session containing the series first, then check all the legend nodes for that session

            foreach (RadTreeNode legendNode in this.SessionTreeView.Nodes)
            {
                // Roots are recognised by a ReportSession Tag; any other top-level node is
                // skipped.
                ReportSession session = legendNode.Tag as ReportSession;
                if (session == null)
                {
                    continue;
                }

                // Found the right session, now find the correct node within it
                foreach (RadTreeNode node in legendNode.Nodes)
                {
                    // The dictionary indexer throws KeyNotFoundException if a subnode's Name is
                    // not a key of that session, so subnode names must match the keys used in
                    // CreateSession.
                    if (series == session.Series[node.Name])
                    {
                        return node;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Applies a changed tension or thickness setting to every series of every session,
        /// including series currently removed from the chart. Any other property name triggers only
        /// the redraw at the end.
        /// </summary>
        private void HandleSettingsChange(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (String.CompareOrdinal(propertyChangedEventArgs.PropertyName, "ChartSplineTension") == 0)
            {
                foreach (ReportSession session in this.reportSessions)
                {
                    foreach (KeyValuePair<string, LineSeries> entry in session.Series)
                    {
                        entry.Value.SplineTension = Properties.Settings.Default.ChartSplineTension;
                    }
                }
            }
            else if (String.CompareOrdinal(propertyChangedEventArgs.PropertyName, "ChartLineThickness") == 0)
            {
                foreach (ReportSession session in this.reportSessions)
                {
                    foreach (KeyValuePair<string, LineSeries> entry in session.Series)
                    {
                        entry.Value.BorderWidth = Properties.Settings.Default.ChartLineThickness;
                    }
                }
            }

            this.MainChartView.Update();
        }

        /// <exception cref="ArgumentNullException"><paramref name="e" /> is <see langword="null" />.</exception>
        private void TrackBallControllerOnTextNeeded(object sender, [NotNull] TextNeededEventArgs e)
        {
            // Runs as the trackball moves. It builds the popup text and the side label from all
            // points under the cursor and writes each value into its tree subnode.
            if (e == null)
            {
                throw new ArgumentNullException(nameof(e));
            }

            // With no points under the trackball, the previous texts stay unchanged.
            if (e.Points != null && e.Points.Count > 0)
            {
                // Side-label text is the timestamp, a blank line, then one "name: value" line per
                // series.
                StringBuilder seriesPointValuesBuilder = new StringBuilder();

                // Just use the first point for the timestamp, they should all be the same
                object time = ((CategoricalDataPoint)e.Points[0].DataPoint).Category;
                string timestampString = $"{time:G}"; // General format: Short date + Long time

                // added extra newline to push the rest to the side so the label doesn't clip off
                seriesPointValuesBuilder.AppendFormat("{0}{1}{1}", timestampString, Environment.NewLine);

                // Now append the point for each series
                foreach (DataPointInfo dataPointInfo in e.Points)
                {
                    // Note the type of each point, should be CategoricalDataPoint, but not really needed for this method

                    double? point = ((CategoricalDataPoint)dataPointInfo.DataPoint).Value;
                    // status, if the trackball is over a point in power factor series, show the adjusted power factor value 
                    if (dataPointInfo.Series.Name.Contains(Properties.Resources.ReportsForm__PF_))
                    {
                        // Undoes the power factor encoding for display: 1.2 becomes 2 - 1.2 = 0.8,
                        // 0.9 stays 0.9, and anything at or beyond 0 or 2 shows as 0. A null value
                        // fails every comparison and stays null.
                        if (point >= 2 || point <= 0)
                        {
                            point = 0;
                        }
                        else if (point > 1)
                        {
                            point = 2 - point;
                        }
                    }

                    // The matching subnode's Text holds only the value with one decimal, for
                    // example 12.34 becomes "12.3"; ClearNodeValueStrings blanks it again on mouse
                    // leave.
                    RadTreeNode node = this.SeriesToTreeNode(dataPointInfo.Series);
                    if (node != null)
                    {
                        node.Text = $"{point:N1}";
                    }

                    // The series name here is the full title, including the instrument name, given
                    // in CreateSessionSeries.
                    seriesPointValuesBuilder.AppendFormat("{0}: {1:N1}{2}", dataPointInfo.Series.Name, point, Environment.NewLine);
                }

                // The popup shows only the timestamp; the per-series values go to
                // trackballDetailsLabel instead.
                e.Text = timestampString;
                this.trackballDetailsLabel.Text = seriesPointValuesBuilder.ToString();
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Creates a new instance of the <see cref="ReportsForm"/> if need be
        /// and ensures it is visible.
        /// </summary>
        public static void ShowReportsForm()
        {
            // Once CloseReportsForm has run, every request to show is ignored.
            if (isClosed)
            {
                // Multiple calls to ReportsForm while in the process of closing
                return;
            }

            // Only call lock/instance once to save overhead going to return. Really, more for the limited on/off cases
            lock (LockThis)
            {
                // The first call builds the form, and the code below shows it on the calling
                // thread.
                if (instance == null)
                {
                    instance = CreateInstance();
                }
                else if (instance.InvokeRequired)
                {
                    // From another thread, the show and bring-to-front are queued onto the form's
                    // UI thread, and the method returns without waiting.
                    instance.BeginInvoke((MethodInvoker) delegate
                                                         {
                                                             if (!instance.Visible)
                                                             {
                                                                 instance.Show();
                                                             }
                                                             instance.BringToFront();
                                                         });
                    return;
                }

                // Shows a form that ReportsForm_FormClosing had hidden, and in every case raises
                // it above other windows.
                if (!instance.Visible)
                {
                    instance.Show();
                }
                instance.BringToFront();
            }
        }

        /// <summary>
        /// Each new instance gets a closing handler that turns a user close into a hide, and a
        /// closed handler that clears instance so a later call builds a fresh form.
        /// </summary>
        private static ReportsForm CreateInstance()
        {
            ReportsForm newInstance = new ReportsForm();
            newInstance.FormClosing += newInstance.ReportsForm_FormClosing;
            newInstance.FormClosed += (sender, args) => { instance = null; };
            return newInstance;
        }

        /// <summary>
        /// Closes the instance regardless of howmany windows already exist
        /// </summary>
        public static void CloseReportsForm()
        {
            // A second call while closing does nothing.
            if (isClosed)
            {
                // Multiple calls to ReportsForm while in the process of closing
                return;
            }

            // Set before taking the lock, so concurrent Show, Add and Remove calls stop touching
            // the form as early as possible.
            isClosed = true;

            lock (LockThis)
            {
                if (instance != null)
                {
                    // Removing the hide-on-close handler first lets Close really close the form;
                    // FormClosed then clears instance.
                    instance.FormClosing -= instance.ReportsForm_FormClosing;
                    if (instance.InvokeRequired)
                    {
                        // Off the UI thread, Close is queued with BeginInvoke and this method
                        // returns at once.
                        instance.BeginInvoke((MethodInvoker)instance.Close);
                        return;
                    }

                    instance.Close();
                }
            }
        }

        /// <summary>
        /// Saves the current size and location (RestoreBounds) of the form to the user Settings.
        /// </summary>
        private void SaveLocation()
        {
            // For a maximised or minimised window, RestoreBounds is saved, so the stored location
            // and size are always the normal-state bounds; the two flags record the state.
            FormWindowState state = this.WindowState;

            switch (state)
            {
                case FormWindowState.Normal:
                    Properties.Settings.Default.ReportsForm_Location = this.Location;
                    Properties.Settings.Default.ReportsForm_Size = this.Size;
                    Properties.Settings.Default.ReportsForm_Maximized = false;
                    Properties.Settings.Default.ReportsForm_Minimized = false;
                    break;
                case FormWindowState.Maximized:
                    Properties.Settings.Default.ReportsForm_Location = this.RestoreBounds.Location;
                    Properties.Settings.Default.ReportsForm_Size = this.RestoreBounds.Size;
                    Properties.Settings.Default.ReportsForm_Maximized = true;
                    Properties.Settings.Default.ReportsForm_Minimized = false;
                    break;
                case FormWindowState.Minimized:
                    Properties.Settings.Default.ReportsForm_Location = this.RestoreBounds.Location;
                    Properties.Settings.Default.ReportsForm_Size = this.RestoreBounds.Size;
                    Properties.Settings.Default.ReportsForm_Maximized = false;
                    Properties.Settings.Default.ReportsForm_Minimized = true;
                    break;
            }

            // Marks that saved bounds exist; until then RestoreLocation keeps the designer
            // defaults.
            Properties.Settings.Default.ReportsForm_LocationSaved = true;

            // Writes the user settings each time the form is closed or hidden.
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Restores the current size and location (RestoreBounds) of the form from the user Settings.
        /// </summary>
        private void RestoreLocation()
        {
            // With no saved location, the designer's centred start position and size are kept and
            // still checked by EnsureVisible below.
            if (Properties.Settings.Default.ReportsForm_LocationSaved)
            {
                // Set location and size
                if (Properties.Settings.Default.ReportsForm_Maximized)
                {
                    // Normal bounds are set before maximising, so restoring the window later
                    // returns to the saved size.
                    this.Location = Properties.Settings.Default.ReportsForm_Location;
                    this.Size = Properties.Settings.Default.ReportsForm_Size;
                    this.WindowState = FormWindowState.Maximized;
                }
                else if (Properties.Settings.Default.ReportsForm_Minimized)
                {
                    this.Location = Properties.Settings.Default.ReportsForm_Location;
                    this.Size = Properties.Settings.Default.ReportsForm_Size;
                    // A window saved while minimised reopens in normal state at its saved bounds
                    // rather than minimised.
                    this.WindowState = FormWindowState.Normal; // this results in the Restore Bounds being the desired ones.
                }
                else
                {
                    this.Location = Properties.Settings.Default.ReportsForm_Location;
                    this.Size = Properties.Settings.Default.ReportsForm_Size;
                    this.WindowState = FormWindowState.Normal;
                }
            }

            // Make sure that the window ensures it is visible on the current desktop.
            if (!EnsureVisible())
            {
                // Bounds not wholly on one screen, for example after a monitor is removed, are
                // replaced by a centred position.
                CenterToScreen();
            }
        }

        /// <summary>
        /// Determines if the form location/size will reside on any of the machines desktops
        /// </summary>
        /// <returns></returns>
        protected bool EnsureVisible()
        {
            // True only when the whole form rectangle lies within a single screen's bounds. A form
            // straddling two monitors counts as not visible and is re-centred by RestoreLocation.
            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.Bounds.Contains(Bounds))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        ///     Restores the saved size and location when the form loads
        /// </summary>
        /// <param name="sender">   Object that sent this event </param>
        /// <param name="e">        System.EventArgs object that contain event data </param>
        private void ReportsForm_Load(object sender, EventArgs e)
        {
            // Load runs once per form instance, before it first appears, so saved bounds apply
            // only to a newly created form.
            RestoreLocation();
        }

        /// <summary>
        /// Gracefully save the settings for this form as it is closing.
        /// </summary>
        /// <param name="sender">   Object that sent this event </param>
        /// <param name="args">     System.Windows.Forms.FormClosingEventArgs object that contains event data </param>
        private void ReportsForm_FormClosing(object sender, FormClosingEventArgs args)
        {
            // Location is saved on every close attempt, whether the form is then hidden or really
            // closed.
            SaveLocation();

            // While instance is set, the close is cancelled and the form hidden, so its sessions
            // and series remain for the next ShowReportsForm. CloseReportsForm detaches this
            // handler to get past it.
            if (instance != null)
            {
                // Keep the form alive, just hide it.
                args.Cancel = true;
                instance.Hide();
            }
        }

        [CanBeNull]
        private ReportSession GetSession([NotNull] RecorderInstrument.RecorderReadings readings)
        {
            // Finds the session already charted for these readings by comparing each stored
            // SessionReadings with ==, and returns null if none matches. The readings must be
            // non-null and have at least one data entry.
            if (readings == null)
            {
                throw new ArgumentNullException(nameof(readings));
            }

            if (readings.Data == null)
            {
                throw new TaltaTecUnexpectedNullValueException("readings.Readings");
            }

            if (readings.Data.Count <= 0)
            {
                throw new TaltaTecOutOfRangeException("readings.Readings.Count <= 0");
            }

            return this.reportSessions.FirstOrDefault(reportSession => reportSession.SessionReadings == readings);
        }

        [CanBeNull]
        private ReportSession CreateSession([NotNull] RecorderInstrument.RecorderReadings readings)
        {
            // Builds and charts a session for new readings, or returns the existing session
            // untouched if GetSession finds one. TotalReadings and Data.Count must both be
            // positive.
            if (readings == null)
            {
                throw new ArgumentNullException(nameof(readings));
            }

            if (readings.TotalReadings <= 0)
            {
                throw new TaltaTecOutOfRangeException("readings.TotalReadings");
            }

            if (readings.Data == null)
            {
                throw new TaltaTecUnexpectedNullValueException("readings.Readings");
            }

            if (readings.Data.Count <= 0)
            {
                throw new TaltaTecOutOfRangeException("readings.Readings.Count <= 0");
            }

            ReportSession session = this.GetSession(readings);

            if (session == null)
            {
                session = new ReportSession(readings);

                // The first and last entries are taken as the earliest and latest timestamps, so
                // the readings are expected in time order; both must be RecorderReading instances.
                RecorderInstrument.RecorderReading firstReading = readings.Data[0] as RecorderInstrument.RecorderReading;
                if (firstReading == null)
                {
                    throw new TaltaTecIncorrectTypeException(nameof(firstReading), "RecorderInstrument.RecorderReading");
                }

                RecorderInstrument.RecorderReading lastReading = readings.Data[readings.Data.Count - 1] as RecorderInstrument.RecorderReading;
                if (lastReading == null)
                {
                    throw new TaltaTecIncorrectTypeException(nameof(lastReading), "RecorderInstrument.RecorderReading");
                }

                // Keep track of the earliest and latest timestamps.
                if (firstReading.Timestamp < earliestDate)
                {
                    // earliestDate and latestDate only ever widen to cover every session added;
                    // removing a session does not shrink them.
                    earliestDate = firstReading.Timestamp;
                }
                if (lastReading.Timestamp > latestDate)
                {
                    latestDate = lastReading.Timestamp;
                }

                // Shared date-time axis, created once, with at most MaximumTimestampTicks ticks,
                // labels rotated to fit, and the last label forced visible.
                if (this.horizontalAxis == null)
                {
                    horizontalAxis = new DateTimeContinuousAxis
                    {
                        AxisType = AxisType.First,
                        MaximumTicks = MaximumTimestampTicks,
                        PlotMode = AxisPlotMode.BetweenTicks,
                        ShowLabels = true,
                        LastLabelVisibility = AxisLastLabelVisibility.Visible,
                        LabelFormat = Properties.Resources.ReportsForm_ChartLabelFormat,
                        LabelFitMode = AxisLabelFitMode.Rotate,
                    };
                }

                if (this.verticalAxisA == null)
                {
                    // Shared left value axis for every series except power factor.
                    verticalAxisA = new LinearAxis
                    {
                        AxisType = AxisType.Second,
                        MajorStep = 0f,
                        Minimum = double.NegativeInfinity,
                        Maximum = double.PositiveInfinity,
                    };
                }

                if (this.verticalAxisB == null)
                {
                    // Right-hand axis fixed at 0 to 2 in steps of 0.2 for the encoded power
                    // factor: lagging values sit from 0 to 1 and leading ones from 1 to 2, and the
                    // format provider turns tick 1.6 back into 0.4.
                    verticalAxisB = new LinearAxis
                    {
                        AxisType = AxisType.Second,
                        Title = Properties.Resources.ReportsForm_Power_Factor,
                        HorizontalLocation = AxisHorizontalLocation.Right,
                        RangeExtendDirection = NumericalAxisRangeExtendDirection.None,
                        MajorStep = 0.2,
                        Minimum = 0,
                        Maximum = 2,
                        LabelFormatProvider = new PowerFactorChartLabelsFormatProvider(),
                    };
                }

                // TMS sessions get five series; every other type gets an amps series, and
                // VARCORDER adds kilovars, kWh and power factor. Each series is created only if
                // its key is missing, and it is added to the chart at once, before it has any
                // points.
                if (readings.ReadingsInstrumentType == SLP.InstrumentType.TMS)
                {
                    if (!session.Series.ContainsKey(TmsVoltageSeriesName))
                    {
                        string seriesTitle = String.Format(Properties.Resources.ReportsForm__0___Voltage_,
                                                           readings.ReadingsInstrumentName);
                        session.Series.Add(TmsVoltageSeriesName,
                                           CreateSessionSeries(seriesTitle, horizontalAxis, verticalAxisA));
                        this.MainChartView.Series.Add(session.Series[TmsVoltageSeriesName]);
                    }
                    if (!session.Series.ContainsKey(TmsCurrentASeriesName))
                    {
                        string seriesTitle = String.Format(Properties.Resources.ReportsForm__0___Current_A_,
                                                           readings.ReadingsInstrumentName);
                        session.Series.Add(TmsCurrentASeriesName,
                                           CreateSessionSeries(seriesTitle, horizontalAxis, verticalAxisA));
                        this.MainChartView.Series.Add(session.Series[TmsCurrentASeriesName]);
                    }
                    if (!session.Series.ContainsKey(TmsCurrentBSeriesName))
                    {
                        string seriesTitle = String.Format(Properties.Resources.ReportsForm__0___Current_B_,
                                                           readings.ReadingsInstrumentName);
                        session.Series.Add(TmsCurrentBSeriesName,
                                           CreateSessionSeries(seriesTitle, horizontalAxis, verticalAxisA));
                        this.MainChartView.Series.Add(session.Series[TmsCurrentBSeriesName]);
                    }
                    if (!session.Series.ContainsKey(TmsEnergyASeriesName))
                    {
                        string seriesTitle = String.Format(Properties.Resources.ReportsForm__0___Energy_A_,
                                                           readings.ReadingsInstrumentName);
                        session.Series.Add(TmsEnergyASeriesName,
                                           CreateSessionSeries(seriesTitle, horizontalAxis, verticalAxisA));
                        this.MainChartView.Series.Add(session.Series[TmsEnergyASeriesName]);
                    }
                    if (!session.Series.ContainsKey(TmsEnergyBSeriesName))
                    {
                        string seriesTitle = String.Format(Properties.Resources.ReportsForm__0___Energy_B_,
                                                           readings.ReadingsInstrumentName);
                        session.Series.Add(TmsEnergyBSeriesName,
                                           CreateSessionSeries(seriesTitle, horizontalAxis, verticalAxisA));
                        this.MainChartView.Series.Add(session.Series[TmsEnergyBSeriesName]);
                    }
                }
                else // SLP Interface
                {
                    if (!session.Series.ContainsKey(AmpsSeriesName))
                    {
                        string seriesTitle = String.Format(Properties.Resources.ReportsForm__0___Amps_,
                                                           readings.ReadingsInstrumentName);
                        session.Series.Add(AmpsSeriesName,
                                           CreateSessionSeries(seriesTitle, horizontalAxis, verticalAxisA));
                        this.MainChartView.Series.Add(session.Series[AmpsSeriesName]);
                    }

                    if (readings.ReadingsInstrumentType == SLP.InstrumentType.VARCORDER)
                    {
                        if (!session.Series.ContainsKey(KvarsSeriesName))
                        {
                            string seriesTitle = String.Format(Properties.Resources.ReportsForm__0___Kilovars_,
                                                               readings.ReadingsInstrumentName);
                            session.Series.Add(KvarsSeriesName,
                                               CreateSessionSeries(seriesTitle, horizontalAxis, verticalAxisA));
                            this.MainChartView.Series.Add(session.Series[KvarsSeriesName]);
                        }

                        if (!session.Series.ContainsKey(KwhSeriesName))
                        {
                            string seriesTitle = String.Format(Properties.Resources.ReportsForm__0___kWh_,
                                                               readings.ReadingsInstrumentName);
                            session.Series.Add(KwhSeriesName,
                                               CreateSessionSeries(seriesTitle, horizontalAxis, verticalAxisA));
                            this.MainChartView.Series.Add(session.Series[KwhSeriesName]);
                        }

                        if (!session.Series.ContainsKey(PowerFactorSeriesName))
                        {
                            string seriesTitle = String.Format(Properties.Resources.ReportsForm__0___PF_,
                                                               readings.ReadingsInstrumentName);
                            // Power factor is the only series plotted against the right-hand axis.
                            session.Series.Add(PowerFactorSeriesName,
                                               CreateSessionSeries(seriesTitle, horizontalAxis, verticalAxisB));
                            this.MainChartView.Series.Add(session.Series[PowerFactorSeriesName]);
                        }
                    }
                }

                // Chart updates are suspended while the points are added and resumed afterwards,
                // so the chart does not redraw for each point.
                this.MainChartView.SuspendUpdate();


                int totalReadings = readings.Data.Count;

                // Sized at twice MaximumDataPoints because the integer stride from GetSampleRate
                // can give nearly twice the target; for example, 999 readings give stride 1 and
                // 999 sampled entries.
                object[] plotReadings = new object[MaximumDataPoints * 2]; // twice as many just in case.
                int newSentReadingCount = 0;

                int sampleRate = GetSampleRate(totalReadings, MaximumDataPoints);

                if (session.SessionReadings == null)
                {
                    throw new TaltaTecUnexpectedNullValueException("session.SessionReadings");
                }

                // Only every sampleRate-th reading, starting at index 0, is plotted. Any entry
                // that is not a RecorderReading throws, even one that would not be plotted.
                for (int index = 0; index < totalReadings; index++)
                {
                    RecorderInstrument.RecorderReading newReading = readings.Data[index] as RecorderInstrument.RecorderReading;
                    if (newReading == null)
                    {
                        throw new TaltaTecUnexpectedNullValueException(nameof(newReading));
                    }

                    // do not plot all points on a big file because it can take a while it is also difficult to distinguish points/symbols on the chart
                    if (index%sampleRate == 0)
                    {
                        plotReadings[newSentReadingCount++] = newReading;

                        // Each sampled reading adds one point to every series of its kind at the
                        // reading's timestamp.
                        this.AddNewLiveChartReading(session, newReading, newReading.Timestamp);
                    }
                }

                this.MainChartView.ResumeUpdate();


                // The session is recorded only after all its points are in, and the chart is then
                // redrawn.
                this.reportSessions.Add(session);
                this.UpdateMainChartView();
            }
            // Returns the new session, or the existing one when the readings were already charted.
            return session;
        }

        private void UpdateMainChartView()
        {
            // Single redraw used after series or visibility changes.
            this.MainChartView.Update();
        }

        /// <summary>
        /// Creates a line series with default settings
        /// </summary>
        /// <param name="seriesTitle"></param>
        /// <param name="hAxis"></param>
        /// <param name="vAxis"></param>
        /// <exception cref="ArgumentNullException"><paramref name="seriesTitle" /> or <paramref name="hAxis" /> or <paramref name="vAxis" /> is <see langword="null" />.</exception>
        private static LineSeries CreateSessionSeries([NotNull] string seriesTitle, [NotNull] CartesianAxis hAxis, [NotNull] CartesianAxis vAxis)
        {
            // An empty title is rejected the same way as a null one.
            if (string.IsNullOrEmpty(seriesTitle))
            {
                throw new ArgumentNullException(nameof(seriesTitle));
            }

            if (hAxis == null)
            {
                throw new ArgumentNullException(nameof(hAxis));
            }

            if (vAxis == null)
            {
                throw new ArgumentNullException(nameof(vAxis));
            }

            // Series are splines without point markers and are not stacked, with the user's line
            // thickness. Name and LegendTitle both hold the title, which the trackball side label
            // prints.
            LineSeries newSeries = new LineSeries
            {
                Name = seriesTitle,
                LegendTitle = seriesTitle,
                HorizontalAxis = hAxis,
                VerticalAxis = vAxis,
                Spline = true,
                PointSize = SizeF.Empty,
                CombineMode = ChartSeriesCombineMode.None,
                BorderWidth = Properties.Settings.Default.ChartLineThickness,
            };

            // A tension outside 0 to 1 is not applied; the series keeps its default tension and an
            // error is traced.
            if (Properties.Settings.Default.ChartSplineTension >= 0.0 &&
                Properties.Settings.Default.ChartSplineTension <= 1.0)
            {
                newSeries.SplineTension = Properties.Settings.Default.ChartSplineTension;
            }
            else
            {
                TaltaTecTrace.TraceError($"ReportsFormSplineTension({Properties.Settings.Default.ChartSplineTension}) out of range (0.0 - 1.0)");
            }

            return newSeries;
        }

        /// <summary>
        /// Let's the program know the frequency of point plotting, so not all points on a big file would be plotted, so the program becomes more responsive
        /// </summary>
        /// <param name="totalReadings">total readings the session has</param>
        /// <param name="maxPlotPoints">max points to plot on the chart of inependent datetime values</param>
        /// <returns>the rate which the program should display points on the chart out of the whole data set.</returns>
        private static int GetSampleRate(int totalReadings, int maxPlotPoints)
        {
            // Integer stride: up to maxPlotPoints readings gives 1. 1200 readings with a limit of
            // 500 give 1200/500 = 2, plotting indices 0, 2, …, 1198 (600 points); 1499 readings
            // also give 2 and 750 points.
            return totalReadings <= maxPlotPoints ? 1 : totalReadings/maxPlotPoints;
        }

        /// <exception cref="ArgumentNullException"><paramref name="session" /> is <see langword="null" />.</exception>
        private void AddNewLiveChartReading([NotNull] ReportSession session, RecorderInstrument.RecorderReading newReading, DateTime timestamp)
        {
            // Adds one point per applicable series at the timestamp, each value rounded to two
            // decimals with Math.Round, for example 3.14159 becomes 3.14.
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            // TMS readings fill the five TMS series. Those series must already exist, since the
            // indexer throws otherwise, and CreateSession makes them before plotting.
            if (newReading is TmsInstrument.TmsReading)
            {
                TmsInstrument.TmsReading tmsReading = newReading as TmsInstrument.TmsReading;

                // If this instrument is in Sleep Mode, all the readings come back as zero, and we need to keep them from being rendered on the graph.
                if ((tmsReading != null) && (tmsReading.RmsVoltageChannel.CompareTo(0f) == 0) &&
                    (tmsReading.RmsCurrentChannelA.CompareTo(0f) == 0) && (tmsReading.RmsCurrentChannelB.CompareTo(0f) == 0))
                {
                    // When voltage and both currents are exactly zero, a valueless point is added
                    // to every series instead. This keeps the timestamp on the axis without
                    // plotting the zeros.
                    AddBlankChartReading(session, timestamp); // Note, still need to add blank readings so all dates income on the x axis
                    return;
                }

                session.Series[TmsVoltageSeriesName].DataPoints.Add(new CategoricalDataPoint(Math.Round(tmsReading.RmsVoltageChannel, 2), timestamp));

                session.Series[TmsCurrentASeriesName].DataPoints.Add(new CategoricalDataPoint(Math.Round(tmsReading.RmsCurrentChannelA, 2), timestamp));
                session.Series[TmsCurrentBSeriesName].DataPoints.Add(new CategoricalDataPoint(Math.Round(tmsReading.RmsCurrentChannelB, 2), timestamp));

                session.Series[TmsEnergyASeriesName].DataPoints.Add(new CategoricalDataPoint(Math.Round(tmsReading.ActiveEnergyChannelA, 2), timestamp));
                session.Series[TmsEnergyBSeriesName].DataPoints.Add(new CategoricalDataPoint(Math.Round(tmsReading.ActiveEnergyChannelB, 2), timestamp));
            }
            else //SLP Instruments
            {
                // The SLAP and Varcorder type tests are independent, so a reading that matches
                // both adds an amps point and the Varcorder points.
                if (newReading is SlapRecorderInstrument.SlapRecorderReading)
                {
                    SlapRecorderInstrument.SlapRecorderReading slapReading = (SlapRecorderInstrument.SlapRecorderReading) newReading;
                    session.Series[AmpsSeriesName].DataPoints.Add(new CategoricalDataPoint(Math.Round(slapReading.Reading, 2), timestamp));
                }

                if (newReading is VarcorderInstrument.VarcorderReading)
                {
                    VarcorderInstrument.VarcorderReading varcordReading = (VarcorderInstrument.VarcorderReading) newReading;
                    session.Series[KvarsSeriesName].DataPoints.Add(new CategoricalDataPoint(Math.Round(varcordReading.Kilovars, 2), timestamp));

                    // With no kWh value, no point is added at this timestamp, so the kWh series
                    // can have fewer points than the others.
                    if (varcordReading.Kwh != null)
                    {
                        session.Series[KwhSeriesName].DataPoints.Add(new CategoricalDataPoint(Math.Round((double)varcordReading.Kwh, 2), timestamp));
                    }

                    // Status - add adjusted value for power factor values, maybe there is a better way to do this using Telerik methods.

                    // Leading values are stored as 2 - actualValue, and lagging values are plotted normally.
                    double rateToPlot = 1.0;
                    // Power factor encoding: leading 0.8 becomes 2 - 0.8 = 1.2, lagging 0.9 stays
                    // 0.9, and a reading with neither is plotted as 1.0. Lead wins when both are
                    // set.
                    if (varcordReading.PowerFactorLead != null)
                    {
                        rateToPlot = 2 - (double)varcordReading.PowerFactorLead;
                    }
                    else if (varcordReading.PowerFactorLag != null)
                    {
                        rateToPlot = (double)varcordReading.PowerFactorLag;
                    }

                    session.Series[PowerFactorSeriesName].DataPoints.Add(new CategoricalDataPoint(Math.Round(rateToPlot, 2), timestamp));
                }
            }

            if (newReading == null) //Regardless of the instrument type, if the newReading instance is null, add a blank node.
                AddBlankChartReading(session, timestamp);
        }

        /// <summary>
        /// Adds a point with a null value at the timestamp to every series in the session, so the
        /// time category still exists in each series.
        /// </summary>
        private static void AddBlankChartReading(ReportSession session, DateTime timestamp)
        {
            foreach (KeyValuePair<string, LineSeries> entry in session.Series)
            {
                entry.Value.DataPoints.Add(new CategoricalDataPoint(null, timestamp));
            }
        }

        /// <exception cref="ArgumentNullException"><paramref name="e" /> is <see langword="null" />.</exception>
        private void SessionList_NodeCheckedChanged(object sender, TreeNodeCheckedEventArgs e)
        { 
            // Keeps parent and child check boxes consistent, then re-syncs the chart with the
            // tree.
            if (e == null)
            {
                throw new ArgumentNullException(nameof(e));
            }

            if (e.Node == null)
            {
                throw new TaltaTecUnexpectedNullValueException("e.Node");
            }

            // A subnode changed. The parent follows only when all siblings agree; in a mixed
            // state, such as two of three checked, the parent keeps whatever state it had.
            RadTreeNode parent = e.Node.Parent;
            if (parent != null)
            {
                // Determine if the parent node should also be checked or not.
                bool allSubnodesHaveSameValue = true;
                bool? subnodeState = null;
                foreach (RadTreeNode node in parent.Nodes)
                {
                    if (subnodeState == null)
                    {
                        subnodeState = node.Checked;
                    }
                    else if (node.Checked != subnodeState.Value)
                    {
                        allSubnodesHaveSameValue = false;
                        break;
                    }
                }

                // An empty child list unchecks and disables the parent and traces an error.
                if (subnodeState == null)
                {
                    // It's not legit to have a legend with no subnodes.
                    parent.Checked = false;
                    parent.Enabled = false;
                    TaltaTecTrace.TraceError($"No subnodes found for {parent.Text}");
                }
                else if (allSubnodesHaveSameValue)
                {
                    parent.Checked = subnodeState.Value;
                }
            }
            else
            {
                // Selected node is a legend node
                foreach (RadTreeNode node in e.Node.Nodes)
                {
                    // A root changed: every subnode takes its state, so checking a session selects
                    // all its series.
                    node.Checked = e.Node.Checked;
                }
            }

            // Visibility is recomputed for every session, not only the one that changed.
            this.UpdateDisplayedCharts();
        }

        private void ChangeSeriesDisplayState([NotNull] LineSeries series, bool show)
        {
            // Idempotent: the series is added only if absent and removed only if present, so
            // repeated calls with the same flag do nothing.
            if (series == null)
            {
                throw new ArgumentNullException(nameof(series));
            }

            bool currentlyContainsSeries = this.MainChartView.Series.Contains(series);
            if (show == currentlyContainsSeries)
            {
                return;
            }

            if (show)
            {
                this.MainChartView.Series.Add(series);
            }
            else
            {
                this.MainChartView.Series.Remove(series);
            }
        }

        /// <exception cref="ArgumentNullException"><paramref name="node" /> or <paramref name="nodeName" /> is <see langword="null" />.</exception>
        /// <exception cref="TaltaTecIncorrectTypeException">The <see cref="RadTreeNode.Tag"/> property of <paramref name="node" /> is not of expected type.</exception>
        private void ChangeSeriesDisplayState([NotNull] RadTreeNode node, [NotNull] string nodeName, string seriesName = null)
        {
            // Finds the subnode named nodeName under a session root and shows or hides the session
            // series keyed by seriesName (nodeName by default) to match its check box. A missing
            // subnode, such as a TMS name under an SLP session, is skipped; a root without a
            // ReportSession Tag throws.
            if (node == null)
            {
                throw new ArgumentNullException(nameof(node));
            }

            if (string.IsNullOrEmpty(nodeName))
            {
                throw new ArgumentNullException(nameof(nodeName));
            }

            ReportSession session = node.Tag as ReportSession;
            if (session == null)
            {
                throw new TaltaTecIncorrectTypeException($"{nameof(node)}.{nameof(node.Tag)}", nameof(ReportSession));
            }

            RadTreeNode amps = node.Nodes[nodeName];
            if (amps != null)
            {
                if (seriesName == null)
                {
                    seriesName = nodeName;
                }
                this.ChangeSeriesDisplayState(session.Series[seriesName], amps.Checked);
            }
        }

        private void UpdateDisplayedCharts()
        {
            // Tries all nine series keys against every root node; the overload skips keys a
            // session lacks, and the chart is then redrawn once.
            foreach (RadTreeNode node in this.SessionTreeView.Nodes)
            {
                this.ChangeSeriesDisplayState(node, AmpsSeriesName);
                this.ChangeSeriesDisplayState(node, KvarsSeriesName);
                this.ChangeSeriesDisplayState(node, PowerFactorSeriesName);
                this.ChangeSeriesDisplayState(node, KwhSeriesName);

                // Handle TMS readings.
                this.ChangeSeriesDisplayState(node, TmsVoltageSeriesName);
                this.ChangeSeriesDisplayState(node, TmsCurrentASeriesName);
                this.ChangeSeriesDisplayState(node, TmsCurrentBSeriesName);
                this.ChangeSeriesDisplayState(node, TmsEnergyASeriesName);
                this.ChangeSeriesDisplayState(node, TmsEnergyBSeriesName);
            }

            this.UpdateMainChartView();
        }

        /// <summary>
        /// Removes the data graphs and source selection items associated with the specified readings.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="sessonReadings" /> is <see langword="null" />.</exception>
        /// <exception cref="TaltaTecException">
        /// The report session was found, but it was orphaned and missing nodes<br/>
        /// -OR-<br/>
        /// The session node or report session could not be removed from the <see cref="SessionTreeView"/> and <see cref="reportSessions"/>, respectively. 
        /// </exception>
        public static void RemoveSession([NotNull] RecorderInstrument.RecorderReadings sessonReadings)
        {
            // Does nothing once closing has begun, since the form's controls may already be
            // disposed.
            if (isClosed)
            {
                // Can still get events like charts view selection index changed, while closing. Illegal to access form fields, will already be disposed, while closing!
                return;
            }

            if (sessonReadings == null)
            {
                throw new ArgumentNullException(nameof(sessonReadings));
            }

            if (sessonReadings.Data == null)
            {
                throw new TaltaTecUnexpectedNullValueException("sessonReadings.Readings");
            }

            if (sessonReadings.Data.Count <= 0)
            {
                throw new TaltaTecOutOfRangeException("sessonReadings.Readings.Count <= 0");
            }

            lock (LockThis)
            {
                // Builds a form if none exists. A fresh form holds no sessions, so the lookup
                // below then only traces a warning.
                if (instance == null)
                {
                    instance = CreateInstance();
                }
            }

            // The lookup needs the same readings object that AddSession charted, matched with ==.
            ReportSession session = instance.GetSession(sessonReadings);
            if (session == null)
            {
                TaltaTecTrace.TraceWarning($"{nameof(RemoveSession)}: Session not found: {sessonReadings.ReadingsInstrumentName}");
                return;
            }

            // All nine keys are tried; RemoveSeries skips keys the session lacks and series that
            // are already hidden.
            RemoveSeries(session, AmpsSeriesName);
            RemoveSeries(session, KvarsSeriesName);
            RemoveSeries(session, PowerFactorSeriesName);
            RemoveSeries(session, KwhSeriesName);
            RemoveSeries(session, TmsVoltageSeriesName);
            RemoveSeries(session, TmsCurrentASeriesName);
            RemoveSeries(session, TmsCurrentBSeriesName);
            RemoveSeries(session, TmsEnergyASeriesName);
            RemoveSeries(session, TmsEnergyBSeriesName);

            // Chart series are removed first, then the tree node, then the session record. A
            // missing node or a failed removal throws, and the steps already done stay done.
            RadTreeNode sessionNode = instance.GetNodeForSession(session);
            if (sessionNode == null)
            {
                throw new TaltaTecException("Orphaned session without corresponding node");
            }

            if (!instance.SessionTreeView.Nodes.Remove(sessionNode))
            {
                throw new TaltaTecException("Node remove failed");
            }

            if (!instance.reportSessions.Remove(session))
            {
                throw new TaltaTecException("Report session remove failed");
            }
        }

        private static void RemoveSeries([NotNull] ReportSession session, [NotNull] string seriesName)
        {
            // Static but works on instance, so RemoveSession must have made sure instance exists.
            // It throws only when the series is on the chart and Remove reports failure.
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            if (string.IsNullOrEmpty(seriesName))
            {
                throw new ArgumentNullException(nameof(seriesName));
            }

            // Some series are not present in file types.
            if (session.Series.ContainsKey(seriesName) && instance.MainChartView.Series.Contains(session.Series[seriesName]) && !instance.MainChartView.Series.Remove(session.Series[seriesName]))
            {
                throw new TaltaTecException($"Series remove failed for {seriesName}");
            }
        }

        /// <exception cref="ArgumentNullException"><paramref name="session" /> is <see langword="null" />.</exception>
        [CanBeNull]
        private RadTreeNode GetNodeForSession([NotNull] ReportSession session)
        {
            // Searches only top-level nodes and matches each Tag against the session by reference;
            // returns null when none matches.
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            return (from node in this.SessionTreeView.Nodes
                    select new {node, taggedSession = node.Tag as ReportSession}
                    into a
                    where a.taggedSession == session
                    select a.node).FirstOrDefault();
        }

        /// <summary>
        /// Adds a data series and a source select node associated with the given readings, both will have the same name as the given readings instrument name.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="sessonReadings" /> is <see langword="null" />.</exception>
        public static void AddSession(RecorderInstrument.RecorderReadings sessonReadings)
        {
            // Ignored once closing has begun.
            if (isClosed)
            {
                // Can still get events like charts view selection index changed, while closing. Illegal to access form fields, will already be disposed, while closing!
                return;
            }

            if (sessonReadings == null)
            {
                throw new ArgumentNullException(nameof(sessonReadings));
            }

            if (sessonReadings.Data == null)
            {
                throw new TaltaTecUnexpectedNullValueException("sessonReadings.Readings");
            }

            if (sessonReadings.Data.Count <= 0)
            {
                throw new TaltaTecOutOfRangeException("sessonReadings.Readings.Count <= 0");
            }

            // Only call lock/instance once to save overhead going to return. Really, more for the limited on/off cases
            lock (LockThis)
            {
                // The form is created on demand but not shown; ShowReportsForm does that
                // separately.
                if (instance == null)
                {
                    instance = CreateInstance();
                }
            }

            // Charts the readings; CreateSession returns the existing session if these readings
            // were charted before.
            ReportSession session = instance.CreateSession(sessonReadings);
            if (session == null)
            {
                throw new TaltaTecUnexpectedNullValueException("session");
            }

            // Root node for the session: checked and expanded, with Tag pointing at the session
            // and Name set to RootNodeName so the custom element shows the instrument name.
            RadTreeNode sessionNode = new RadTreeNode
            {
                Text = sessonReadings.ReadingsInstrumentName,
                Expanded = true,
                CheckType = CheckType.CheckBox,
                Checked = true,
                Tag = session,
                Name = RootNodeName,
            };

            // Subnodes mirror exactly the series CreateSession made for this instrument type, each
            // Name equal to a series key. That match lets check boxes, trackball values and colour
            // boxes find their series.
            if (sessonReadings.ReadingsInstrumentType == SLP.InstrumentType.TMS)
            {
                AddSubNode(sessionNode, Properties.Resources.ReportsForm_Voltage, TmsVoltageSeriesName);
                AddSubNode(sessionNode, Properties.Resources.ReportsForm_Current_A, TmsCurrentASeriesName);
                AddSubNode(sessionNode, Properties.Resources.ReportsForm_Current_B, TmsCurrentBSeriesName);
                AddSubNode(sessionNode, Properties.Resources.ReportsForm_Energy_A, TmsEnergyASeriesName);
                AddSubNode(sessionNode, Properties.Resources.ReportsForm_Energy_B, TmsEnergyBSeriesName);
            }
            else
            {
                AddSubNode(sessionNode, Properties.Resources.RecorderDisplayForm_GridColumnHeader_Amps, AmpsSeriesName);
                if (sessonReadings.ReadingsInstrumentType == SLP.InstrumentType.VARCORDER)
                {
                    AddSubNode(sessionNode, Properties.Resources.RecorderDisplayForm_GridColumnHeader_KVARS, KvarsSeriesName);
                    AddSubNode(sessionNode, Properties.Resources.RecorderDisplayForm_GridColumnHeader_RawPowerFactor, PowerFactorSeriesName);
                    AddSubNode(sessionNode, Properties.Resources.RecorderDisplayForm_GridColumnHeader_KWH, KwhSeriesName);
                }
            }

            // After the node is added, UpdateDisplayedCharts applies the checked states to the
            // chart.
            instance.SessionTreeView.Nodes.Add(sessionNode);
            instance.UpdateDisplayedCharts();
        }

        private static void AddSubNode(RadTreeNode node, string text, string name)
        {
            // A subnode starts with its parent's check state; as called from AddSession, that is
            // always checked.
            RadTreeNode subNode = new RadTreeNode
            {
                Text = text,
                CheckType = CheckType.CheckBox,
                Checked = node.Checked,
                Name = name,
            };
            node.Nodes.Add(subNode);
        }

        private void PrintButton_Click(object sender, EventArgs e)
        {
            // The current time is formatted into both the document name and the middle page
            // header, then a print preview of the chart opens with those settings.
            string printTimestampString = string.Format(Properties.Resources.ReportsForm_TaltaTec_Report_printed_on__0_, DateTime.Now);
            this.ReportPrinter.DocumentName = printTimestampString;
            this.ReportPrinter.MiddleHeader = printTimestampString;
            this.MainChartView.PrintPreview(this.ReportPrinter);
        }

        private void SessionTreeView_CreateNodeElement(object sender, CreateTreeNodeElementEventArgs e)
        {
            // Every tree node gets the custom element, whose content shows a colour box and a
            // display name.
            e.NodeElement = new CustomTreeNodeElement();
        }

        #endregion
        #region Nested Classes

        /// <summary>
        /// This class acts like a struct representing the readings, and series' associated with these readings.
        /// </summary>
        private class ReportSession
        {
            /// <exception cref="ArgumentNullException"><paramref name="sessionReadings"/> is <see langword="null" />.</exception>
            public ReportSession([NotNull] RecorderInstrument.RecorderReadings sessionReadings)
            {
                // Links a readings object to its series by key; Series starts empty and
                // CreateSession fills it.
                if (sessionReadings == null)
                {
                    throw new ArgumentNullException(nameof(sessionReadings));
                }

                this.SessionReadings = sessionReadings;
                this.Series = new Dictionary<string, LineSeries>();
            }

            /// <summary>
            /// Set only in the constructor; GetSession matches sessions to readings through it.
            /// </summary>
            public RecorderInstrument.RecorderReadings SessionReadings { get; private set; }

            public Dictionary<string, LineSeries> Series { get; private set; }
        }

        private sealed class PowerFactorChartLabelsFormatProvider : IFormatProvider, ICustomFormatter
        {
            /// <summary>
            /// Formats the power factor leading and lagging labels appropriately.
            /// </summary>
            /// <param name="labelFormat"></param>
            /// <param name="arg"></param>
            /// <param name="formatProvider"></param>
            /// <returns></returns>
            public string Format(string labelFormat, object arg, IFormatProvider formatProvider)
            {
                // Parses the axis value's string form, decodes power factor the same way as the
                // trackball, and formats it with one decimal: tick 1.6 shows 0.4, 0.6 shows 0.6,
                // and 0 or 2 show 0.0. On a parse failure the error is traced and the raw string
                // is returned unchanged.
                string stringRep = arg.ToString();
                try
                {
                    double value = double.Parse(stringRep);
                    if (value >= 2 || value <= 0)
                    {
                        value = 0;
                    }
                    else if (value > 1)
                    {
                        value = 2 - value;
                    }
                    stringRep = $"{value:N1}";
                }
                catch (Exception ex)
                {
                    TaltaTecTrace.TraceError($"arg type={arg.GetType()} - value={arg}");
                    TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.Medium, true);
                }
                return stringRep;
            }

            public object GetFormat(Type formatType)
            {
                // Returns itself for every requested type, so the axis gets this same object as
                // its custom formatter.
                return this;
            }
        }

        private class ReportsFormPalette : ChartPalette
        {
            public ReportsFormPalette()
            {
                // Adds the global entries of three built-in palettes in this order, so once the
                // first palette's colours are used up, later series take colours from the second
                // and third.
                AddPalette(KnownPalette.Metro);
                AddPalette(KnownPalette.Rainbow);
                AddPalette(KnownPalette.Summer);
            }

            /// <exception cref="ArgumentNullException"><paramref name="palette" /> is <see langword="null" />.</exception>
            private void AddPalette([NotNull] ChartPalette palette)
            {
                if (palette == null)
                {
                    throw new ArgumentNullException(nameof(palette));
                }

                foreach (PaletteEntry entry in palette.GlobalEntries)
                {
                    this.GlobalEntries.Add(entry);
                }
            }
        }

        private class CustomContentElement : TreeNodeContentElement
        {
            /// <summary>
            /// Horizontal container holding the colour box and the text element, built in
            /// CreateChildElements.
            /// </summary>
            private StackLayoutElement nodeContentContainer;
            /// <summary>
            /// A 12×12 box painted in the series line colour for leaf nodes and collapsed for nodes
            /// with children.
            /// </summary>
            private FillPrimitive chartLegendColorBox;
            private LightVisualElement mainTextElement;


            /// <summary>
            /// Reports the base type, so themes style this element like normal tree node content.
            /// </summary>
            protected override Type ThemeEffectiveType
            {
                get { return typeof(TreeNodeContentElement); }
            }

            protected override void InitializeFields()
            {
                base.InitializeFields();

                // A left margin of 5, a right margin of 20 and horizontal stretch make the content
                // span the row.
                this.Margin = new Padding(5, 0, 20, 0);
                this.StretchHorizontally = true;
            }

            /// <exception cref="ArgumentNullException"><paramref name="node"/> is <see langword="null" />.</exception>
            private string NodeToDisplayName([NotNull] RadTreeNode node)
            {
                // The display text comes from the node Name, not its Text: series keys map to
                // fixed labels, a root shows the instrument name from its session Tag, and any
                // other name is shown as is.
                if (node == null)
                {
                    throw new ArgumentNullException(nameof(node));
                }

                string text;

                // Localize these, sub node uses it's Text for displaying in the field combo box, but need translated version to match for buildingchart data
                switch (node.Name)
                {
                    case AmpsSeriesName:
                        text = "Amps";
                        break;
                    case KvarsSeriesName:
                        // KVARS and KWH show their key unchanged.
                        text = KvarsSeriesName;
                        break;
                    case PowerFactorSeriesName:
                        text = "Power Factor";
                        break;
                    case KwhSeriesName:
                        text = KwhSeriesName;
                        break;

                    // Handle TMS readings.
                    case TmsVoltageSeriesName:
                        text = "Volts";
                        break;
                    case TmsCurrentASeriesName:
                        text = "Amps A";
                        break;
                    case TmsCurrentBSeriesName:
                        text = "Amps B";
                        break;
                    case TmsEnergyASeriesName:
                        text = "KWH A";
                        break;
                    case TmsEnergyBSeriesName:
                        text = "KWH B";
                        break;

                    case RootNodeName:
                        ReportSession session = node.Tag as ReportSession;
                        if (session == null)
                        {
                            throw new Exception("node.Tag");
                        }

                        text = session.SessionReadings.ReadingsInstrumentName;
                        break;

                    default:
                        text = node.Name;
                        break;
                }

                return text;
            }

            /// <exception cref="Exception">Unexpected null reference.</exception>
            public override void Synchronize()
            {
                // Refreshes the element for the node it currently represents; a missing node
                // throws.
                RadTreeNode node = this.NodeElement.Data;
                if (node == null)
                {
                    throw new Exception();
                }

                // Want to set ours instead of the base class's
                this.DrawFill = false;
                this.mainTextElement.Text = this.NodeToDisplayName(node);
                // The node's own Text is right-aligned.
                node.TextAlignment = ContentAlignment.MiddleRight;

                // Roots have children, so their colour box collapses. A leaf reads its colour from
                // the parent session's series with the same key.
                if (node.Nodes != null && node.Nodes.Count > 0)
                {
                    // Node with subnodes, do not show color box
                    this.chartLegendColorBox.Visibility = ElementVisibility.Collapsed;
                }
                else
                {
                    // Find the color of the subnode. Need to look up our series chart using the session context
                    ReportSession session = node.Parent.Tag as ReportSession;
                    if (session == null)
                    {
                        throw new Exception("node.Tag");
                    }

                    string seriesName = node.Name;
                    // The box takes the series BorderColor, the colour its line is drawn in.
                    this.chartLegendColorBox.BackColor = session.Series[seriesName].BorderColor;
                }
            }

            protected override void CreateChildElements()
            {
                // Built once per element: a horizontal stack that does not stretch, with the
                // fixed-size colour box first and the text to its right.
                this.nodeContentContainer = new StackLayoutElement
                {
                    Orientation = Orientation.Horizontal,
                    StretchHorizontally = false,
                    StretchVertically = false,
                };

                // Create the chart legend colored box
                this.chartLegendColorBox = new FillPrimitive
                {
                    NumberOfColors = 1,
                    BackColor = Color.Transparent,
                };
                // The chained assignment makes Size, MaxSize and MinSize equal, so layout cannot
                // resize the box.
                this.chartLegendColorBox.Size = this.chartLegendColorBox.MaxSize = this.chartLegendColorBox.MinSize = new Size(12, 12);
                this.chartLegendColorBox.Alignment = ContentAlignment.MiddleLeft;

                // Create the main label for the cell. 
                this.mainTextElement = new LightVisualElement
                {
                    ShouldHandleMouseInput = false,
                    NotifyParentOnMouseInput = true,
                    StretchVertically = false,
                    StretchHorizontally = false
                };

                // Add child elements to the container.  
                this.nodeContentContainer.Children.Add(this.chartLegendColorBox);
                this.nodeContentContainer.Children.Add(this.mainTextElement);
                this.Children.Add(this.nodeContentContainer);
            }
        }

        /// <summary>
        /// The trackball exists in all chart views, but does have a small band of behavior properties.
        /// MyChartTrackballController's only role is overriding GetPointText() with (hopefully) a better and more descriptive trivial null reference value.
        /// </summary>
        private class MyChartTrackballController : ChartTrackballController
        {
            protected override string GetPointText(DataPoint point)
            {
                // Uses the base text when the point has a Presenter; otherwise it falls back to
                // the raw Value. It returns an empty string for null points or null values, such
                // as blank readings.
                if (point != null)
                {
                    if (point.Presenter != null)
                    {
                        return base.GetPointText(point);
                    }

                    // Values passed to this method will have their Presenter property not previously set, have to look outside the base class to handle this
                    CategoricalDataPoint categoricalDataPoint = point as CategoricalDataPoint;
                    if (categoricalDataPoint != null)
                    {
                        if (categoricalDataPoint.Value != null)
                        {
                            return categoricalDataPoint.Value.ToString();
                        }
                    }
                }
                return string.Empty;
            }
        }

        public class CustomTreeNodeElement : TreeNodeElement
        {
            protected override TreeNodeContentElement CreateContentElement()
            {
                // Supplies the custom content element for each node created through
                // SessionTreeView_CreateNodeElement.
                return new CustomContentElement();
            }

            protected override Type ThemeEffectiveType
            {
                // Themed as a plain tree node element.
                get { return typeof(TreeNodeElement); }
            }
        }

        #endregion
    }
}
