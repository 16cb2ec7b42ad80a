// Stand-in for the Telerik chart series and palettes: line series of categorical points, coloured from the view's palette.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using Telerik.Charting;

namespace Telerik.WinControls.UI
{
    public abstract class ChartSeries : UIChartElement
    {
        protected ChartSeries()
        {
            DataPoints = new DataPointCollection(this);
        }

        public string Name { get; set; }
        public string LegendTitle { get; set; }
        public CartesianAxis HorizontalAxis { get; set; }
        public CartesianAxis VerticalAxis { get; set; }
        public int BorderWidth { get; set; } = 2;
        public SizeF PointSize { get; set; } = new SizeF(6, 6);
        public ChartSeriesCombineMode CombineMode { get; set; }
        public double LabelAngle { get; set; }
        public double LabelDistanceToPoint { get; set; }
        public DataPointCollection DataPoints { get; }

        /// <summary>The view that shows the series, redrawn when points come in.</summary>
        internal RadChartView Owner;
        internal bool PaletteApplied;
    }

    public class LineSeries : ChartSeries
    {
        public bool Spline { get; set; }
        public float SplineTension { get; set; } = 0.5f;
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        private readonly ChartSeries series;

        internal DataPointCollection(ChartSeries series)
        {
            this.series = series;
        }

        public void AddRange(IEnumerable<DataPoint> points)
        {
            foreach (DataPoint point in points)
            {
                Add(point);
            }
        }

        protected override void InsertItem(int index, DataPoint item)
        {
            base.InsertItem(index, item);
            item.Presenter = series;
            series.Owner?.OnDataChanged();
        }
    }

    public class ChartSeriesCollection : Collection<ChartSeries>
    {
        private readonly RadChartView owner;

        internal ChartSeriesCollection(RadChartView owner)
        {
            this.owner = owner;
        }

        public void AddRange(IEnumerable<ChartSeries> series)
        {
            foreach (ChartSeries item in series)
            {
                Add(item);
            }
        }

        protected override void InsertItem(int index, ChartSeries item)
        {
            base.InsertItem(index, item);
            item.Owner = owner;
            owner.ApplyPalette(item);
            owner.OnDataChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            owner.OnDataChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            owner.OnSeriesCleared();
            owner.OnDataChanged();
        }
    }

    public class PaletteEntry
    {
        public PaletteEntry(Color fill, Color stroke)
        {
            Fill = fill;
            Stroke = stroke;
        }

        public Color Fill { get; set; }
        public Color Stroke { get; set; }
    }

    /// <summary>Colours handed to series in turn as they join the view.</summary>
    public class ChartPalette
    {
        public Collection<PaletteEntry> GlobalEntries { get; } = new Collection<PaletteEntry>();

        internal static ChartPalette Of(params int[] colors)
        {
            var palette = new ChartPalette();
            foreach (int rgb in colors)
            {
                Color color = Color.FromArgb(255, Color.FromArgb(rgb));
                palette.GlobalEntries.Add(new PaletteEntry(color, color));
            }
            return palette;
        }
    }

    public static class KnownPalette
    {
        public static ChartPalette Metro => ChartPalette.Of(0x1B9DDE, 0x8EC441, 0xF59700, 0xD4DF32, 0xE51400, 0x00ABA9, 0x6A00FF, 0xA0522D);
        public static ChartPalette Rainbow => ChartPalette.Of(0xE62E2E, 0xF28C1F, 0xEEC900, 0x63B132, 0x2C9AD4, 0x4153A8, 0x8E44AD, 0xC2185B);
        public static ChartPalette Summer => ChartPalette.Of(0x5AB4AC, 0xF6C85F, 0x9FD356, 0xE27C3E, 0x6F4E7C, 0x0B84A5, 0xCA472F, 0x8DDDD0);
    }
}
