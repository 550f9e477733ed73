using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ChartData;
using Charting;

namespace ChartViews
{
    /// <summary>
    /// The trades population chart of the performance charts: the instruments' trade counts as a
    /// column of slices on the left (a click selects one and raises the selection handlers with its
    /// index) and the trades of the selected instrument as a line on the right.
    /// </summary>
    public class InstrumentChartView : ChartViewBase
    {
        private const int SliceHeight = 18;
        private readonly InstrumentSeriesSource source;
        private readonly InstrumentCountSource counts;
        private Action<int> selectionChanged;
        private int selectedIndex;

        public InstrumentChartView(InstrumentSeriesSource source, InstrumentCountSource counts)
        {
            this.source = source;
            this.counts = counts;
        }

        /// <summary>The trades of the selected instrument were replaced: the view is drawn again.</summary>
        public bool RenderingRequested
        {
            get { return Renderer.NeedsRedraw; }
            set { Renderer.NeedsRedraw = value; }
        }

        protected override IList<Series> Series
        {
            get { return source.GetSeries().Cast<Series>().ToList(); }
        }

        public void AddSelectionChangedHandler(Action<int> handler)
        {
            selectionChanged += handler;
        }

        private int SliceWidth
        {
            get { return Math.Min(200, ClientSize.Width / 3); }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Left || e.X > SliceWidth)
                return;
            int index = (e.Y - 8) / SliceHeight;
            if (index >= 0 && index < counts.Length)
            {
                selectedIndex = index;
                Invalidate();
                selectionChanged?.Invoke(index);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics gr = e.Graphics;
            List<Series> slices = counts.Series;
            double total = slices.Sum(s => s.Values[0]);
            using (Brush text = new SolidBrush(ForeColor))
            using (Brush bar = new SolidBrush(Color.FromArgb(96, SystemColors.Highlight)))
            using (Brush selected = new SolidBrush(SystemColors.Highlight))
            {
                for (int i = 0; i < slices.Count; i++)
                {
                    float width = total > 0 ? (float)(slices[i].Values[0] / total * (SliceWidth - 16)) : 0f;
                    gr.FillRectangle(i == selectedIndex ? selected : bar, 8, 8 + i * SliceHeight, Math.Max(1f, width), SliceHeight - 4);
                    gr.DrawString(slices[i].Name + " (" + slices[i].Values[0] + ")", Font, text, 10, 8 + i * SliceHeight);
                }
            }
            // The line of the selected instrument's trades is drawn beside the slices.
            base.OnPaint(e);
        }

        protected override Rectangle PlotBounds
        {
            get { return new Rectangle(SliceWidth, 0, Math.Max(0, ClientSize.Width - SliceWidth), ClientSize.Height); }
        }
    }
}
