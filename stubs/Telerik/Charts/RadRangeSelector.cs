// Stand-in for the Telerik range selector: an overview of the associated chart with a window whose ends set the chart's visible time range.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    public class RadRangeSelector : Control, ISupportInitialize
    {
        private object associatedControl;
        private float startRange;
        private float endRange = 100;
        private int dragMode; // 0 none, 1 start, 2 end, 3 whole window
        private float dragFrom;

        public RadRangeSelector()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
        }

        /// <summary>
        /// This is stored but never read in this stub; in Telerik it switches on support for Coded
        /// UI tests.
        /// </summary>
        public bool EnableCodedUITests { get; set; }

        /// <summary>The chart whose horizontal range this selector sets.</summary>
        public object AssociatedControl
        {
            get => associatedControl;
            set
            {
                if (associatedControl is RadChartView old)
                {
                    old.DataChanged -= OnChartChanged;
                }
                associatedControl = value;
                if (associatedControl is RadChartView chart)
                {
                    chart.DataChanged += OnChartChanged;
                }
                ApplyRange();
            }
        }

        /// <summary>Where the window starts, in percent of the chart's horizontal range.</summary>
        public float StartRange
        {
            get => startRange;
            set
            {
                startRange = Math.Max(0, Math.Min(value, endRange));
                ApplyRange();
            }
        }

        /// <summary>Where the window ends, in percent of the chart's horizontal range.</summary>
        public float EndRange
        {
            get => endRange;
            set
            {
                endRange = Math.Min(100, Math.Max(value, startRange));
                ApplyRange();
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        private void OnChartChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        private void ApplyRange()
        {
            (associatedControl as RadChartView)?.SetVisibleRange(startRange / 100.0, endRange / 100.0);
            Invalidate();
        }

        private Rectangle Track => Rectangle.Inflate(ClientRectangle, -6, -4);

        private float ToX(float percent) => Track.Left + percent / 100f * Track.Width;

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(Color.White);
            Rectangle track = Track;
            if (track.Width < 2 || track.Height < 2)
            {
                return;
            }
            (associatedControl as RadChartView)?.PaintOverview(g, track);

            float left = ToX(startRange), right = ToX(endRange);
            using (var shade = new SolidBrush(Color.FromArgb(110, Color.Gray)))
            {
                g.FillRectangle(shade, track.Left, track.Top, left - track.Left, track.Height);
                g.FillRectangle(shade, right, track.Top, track.Right - right, track.Height);
            }
            using (var pen = new Pen(Color.SteelBlue, 2))
            {
                g.DrawRectangle(pen, left, track.Top, Math.Max(1, right - left), track.Height);
            }
            g.FillRectangle(Brushes.SteelBlue, left - 3, track.Top + track.Height / 2 - 8, 6, 16);
            g.FillRectangle(Brushes.SteelBlue, right - 3, track.Top + track.Height / 2 - 8, 6, 16);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            float left = ToX(startRange), right = ToX(endRange);
            dragMode = Math.Abs(e.X - left) <= 5 ? 1 : Math.Abs(e.X - right) <= 5 ? 2 : e.X > left && e.X < right ? 3 : 0;
            dragFrom = e.X;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragMode == 0 || Track.Width <= 0)
            {
                return;
            }
            float percent = (e.X - Track.Left) * 100f / Track.Width;
            if (dragMode == 1)
            {
                StartRange = Math.Max(0, percent);
            }
            else if (dragMode == 2)
            {
                EndRange = Math.Min(100, percent);
            }
            else
            {
                float shift = (e.X - dragFrom) * 100f / Track.Width;
                shift = Math.Max(-startRange, Math.Min(100 - endRange, shift));
                startRange += shift;
                endRange += shift;
                dragFrom = e.X;
                ApplyRange();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            dragMode = 0;
        }
    }
}
