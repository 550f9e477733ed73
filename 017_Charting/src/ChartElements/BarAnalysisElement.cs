using System;
using System.Drawing;
using System.Windows.Forms;
using Charting;

namespace ChartElements
{
    /// <summary>
    /// The bar analysis the chart panel lays over its chart for a side panel (all prices, time and sales): a strip at
    /// the bottom of the main window in which the user drags out a range of bars; the selected bars are shaded over the
    /// whole plot, and the side panel gets the range's times when the drag ends. Until the user picks a range, the range
    /// is the bars the chart shows (SetDefaultValues), and with FollowsChart it keeps following them as the chart
    /// scrolls.
    /// </summary>
    public class BarAnalysisElement : AnalysisElementBase
    {
        private readonly AdvancedChartControl chart;
        private int dragStart = -1;
        private int dragEnd = -1;
        private int hoverIndex = -1;
        private bool userSelected;

        public BarAnalysisElement(AdvancedChartControl chart, DockStyle position)
        {
            this.chart = chart;
            Position = position;
        }

        /// <summary>The side the panel's side panel is docked at (the title is drawn on that side of the strip).</summary>
        public DockStyle Position { get; set; }

        /// <summary>The range follows the chart's shown bars until the user selects one.</summary>
        public bool FollowsChart { get; set; }

        /// <summary>The most bars a dragged range spans (0: no limit).</summary>
        public int VolumeMaxWidth { get; set; }

        /// <summary>The most bars the default range spans, counted from the last shown bar (0: no limit).</summary>
        public int VolumeMaxDefaultWidth { get; set; }

        public DateSelectBarStyle DateSelectBarStyle { get; } = new DateSelectBarStyle();

        public DateSelectBar DateSelectBar { get; } = new DateSelectBar();

        private Charting3.ChartHost Bars => chart?.CurrentSeries?.CashItem;

        /// <summary>The chart shows an instrument.</summary>
        public bool CheckInstrument()
        {
            return chart != null && chart.CurrentInstrument != null;
        }

        /// <summary>The chart shows bars with a time span (not a tick series): the analysis is made per bar.</summary>
        public bool CheckTimeFrame()
        {
            var bars = Bars;
            return bars != null && bars.Period > 0 && bars.Count > 0;
        }

        /// <summary>The range is the bars the chart shows now (not told to the listeners).</summary>
        public void SetDefaultValues()
        {
            userSelected = false;
            var window = chart?.MainWindow2;
            if (window == null || !SelectVisible(window, VolumeMaxDefaultWidth, out DateTime start, out DateTime end))
            {
                Range.Clear();
                return;
            }
            Range.Start = start;
            Range.End = end;
        }

        /// <summary>The range is the bars the given area shows; with notify set, the listeners are told.</summary>
        public void SetDeafaultRange(ChartWindow area, bool notify)
        {
            userSelected = false;
            if (area == null || !SelectVisible(area, VolumeMaxDefaultWidth, out DateTime start, out DateTime end))
            {
                return;
            }
            if (notify)
            {
                SetRange(start, end);
            }
            else
            {
                Range.Start = start;
                Range.End = end;
            }
        }

        private bool SelectVisible(ChartWindow window, int maxWidth, out DateTime start, out DateTime end)
        {
            start = end = DateTime.MinValue;
            var bars = Bars;
            if (bars == null || bars.Count == 0)
                return false;
            int last = Math.Min(window.LastBar, bars.Count - 1);
            int first = Math.Max(0, window.FirstIndex);
            if (maxWidth > 0 && last - first + 1 > maxWidth)
                first = last - maxWidth + 1;
            if (first > last)
                return false;
            return GetTimes(first, last, out start, out end);
        }

        private bool GetTimes(int first, int last, out DateTime start, out DateTime end)
        {
            var bars = Bars;
            start = end = DateTime.MinValue;
            if (bars == null || first < 0 || last >= bars.Count || first > last)
                return false;
            start = new DateTime(bars.GetOpenTime(first), DateTimeKind.Utc);
            end = new DateTime(bars.GetCloseTime(last), DateTimeKind.Utc);
            return start < end;
        }

        private int IndexOf(DateTime time)
        {
            var bars = Bars;
            return bars == null ? -1 : bars.FindIntervalBE(time.Ticks);
        }

        private int IndexAt(ChartWindow window, int x)
        {
            var bars = Bars;
            if (bars == null || bars.Count == 0)
                return -1;
            int index = (int)Math.Round(window.Scale.TimeToBar(window.Scale.PixelToTime(x)));
            return Math.Max(0, Math.Min(bars.Count - 1, index));
        }

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!Visible || window == null || Bars == null)
                return;
            if (FollowsChart && !userSelected && dragStart < 0)
            {
                if (SelectVisible(window, VolumeMaxDefaultWidth, out DateTime s, out DateTime e))
                {
                    Range.Start = s;
                    Range.End = e;
                }
            }
            Rectangle plot = window.ClientRectangle;
            Rectangle strip = DateSelectBar.GetBounds(plot);

            int first, last;
            if (dragStart >= 0)
            {
                first = Math.Min(dragStart, dragEnd);
                last = Math.Max(dragStart, dragEnd);
            }
            else if (Range.IsValid)
            {
                first = IndexOf(Range.Start);
                last = IndexOf(Range.End.AddTicks(-1));
            }
            else
            {
                first = last = -1;
            }

            if (hoverIndex >= 0 && dragStart < 0)
            {
                float hx = (float)window.Scale.BarIndexToPixel(hoverIndex);
                gr.FillRectangle(DateSelectBarStyle.SmallHoverBrush, hx - 2, strip.Top, 4, strip.Height);
            }

            if (first >= 0 && last >= first)
            {
                float x1 = (float)window.Scale.BarIndexToPixel(first);
                float x2 = (float)window.Scale.BarIndexToPixel(last);
                float half = Math.Max(1f, window.XScale / 2f);
                x1 -= half;
                x2 += half;
                x1 = Math.Max(x1, plot.Left);
                x2 = Math.Min(x2, plot.Right);
                if (x2 > x1)
                {
                    bool small = x2 - x1 < 6;
                    gr.FillRectangle(DateSelectBarStyle.HoverBrush, x1, plot.Top, x2 - x1, plot.Height);
                    gr.FillRectangle(small ? DateSelectBarStyle.SmallSelectionBrush : DateSelectBarStyle.SelectionBrush, x1, strip.Top, x2 - x1, strip.Height);
                    gr.DrawRectangle(small ? DateSelectBarStyle.SmallSelectionPen : DateSelectBarStyle.SelectionPen, x1, strip.Top, x2 - x1, strip.Height - 1);
                    if (GetTimes(first, last, out DateTime start, out DateTime end))
                    {
                        using (var brush = new SolidBrush(DateSelectBar.ForeColor))
                        using (var font = new Font(FontFamily.GenericSansSerif, 7.5f))
                        {
                            string text = start.ToLocalTime().ToString("g") + " - " + end.ToLocalTime().ToString("g");
                            SizeF size = gr.MeasureString(text, font);
                            float tx = Math.Max(plot.Left, Math.Min(plot.Right - size.Width, (x1 + x2 - size.Width) / 2));
                            gr.DrawString(text, font, brush, tx, strip.Top + (strip.Height - size.Height) / 2);
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(Title))
            {
                using (var brush = new SolidBrush(DateSelectBar.ForeColor))
                using (var font = new Font(FontFamily.GenericSansSerif, 7.5f))
                {
                    SizeF size = gr.MeasureString(Title, font);
                    float tx = Position == DockStyle.Left ? plot.Left + 2 : plot.Right - size.Width - 2;
                    gr.DrawString(Title, font, brush, tx, strip.Top - size.Height);
                }
            }
        }

        private bool InStrip(ChartHitMouseEventArgs e)
        {
            return e.CursorInObject != null && e.CursorInObject == chart?.MainWindow2 && DateSelectBar.GetBounds(e.CursorInObject.ClientRectangle).Contains(e.Location);
        }

        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            if (!Visible || e.Button != MouseButtons.Left || !InStrip(e))
                return base.ProcessMouseDown(e);
            dragStart = dragEnd = IndexAt(e.CursorInObject, e.X);
            e.NeedRedraw = true;
            return dragStart >= 0;
        }

        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            if (!Visible)
                return base.ProcessMouseMove(e);
            if (dragStart >= 0 && e.CursorInObject != null)
            {
                int index = IndexAt(e.CursorInObject, e.X);
                if (VolumeMaxWidth > 0 && Math.Abs(index - dragStart) + 1 > VolumeMaxWidth)
                    index = dragStart + Math.Sign(index - dragStart) * (VolumeMaxWidth - 1);
                dragEnd = index;
                e.NeedRedraw = true;
                return true;
            }
            int hover = InStrip(e) ? IndexAt(e.CursorInObject, e.X) : -1;
            if (hover != hoverIndex)
            {
                hoverIndex = hover;
                e.NeedRedraw = true;
            }
            return hover >= 0 || base.ProcessMouseMove(e);
        }

        public override bool ProcessMouseUp(ChartHitMouseEventArgs e)
        {
            if (dragStart < 0)
                return base.ProcessMouseUp(e);
            int first = Math.Min(dragStart, dragEnd);
            int last = Math.Max(dragStart, dragEnd);
            dragStart = dragEnd = -1;
            e.NeedRedraw = true;
            if (GetTimes(first, last, out DateTime start, out DateTime end))
            {
                userSelected = true;
                SetRange(start, end);
            }
            return true;
        }

        public override void ProcessMouseLeave(EventArgs e)
        {
            hoverIndex = -1;
            base.ProcessMouseLeave(e);
        }
    }
}
