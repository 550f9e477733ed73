using System;
using System.Drawing;
using System.Windows.Forms;
using AdvancedControls;

namespace Rendering
{
    /// <summary>
    /// Horizontal slider of TimeSelector: a track (MarginBrush) filled up to the value
    /// (SliderBrush) with a SliderWidth-wide thumb. A click or drag on the track, the wheel and the
    /// arrow keys move the value between Min and Max in Step units; with Float Int it stays whole,
    /// otherwise it is rounded to Precision decimals.
    /// </summary>
    public class NumericSpinner : Control
    {
        private double val;
        private bool dragging;

        public event Action<double> ValueChanged;

        public double Min { get; set; }

        public double Max { get; set; } = 100;

        public double Step { get; set; } = 1;

        public int Precision { get; set; }

        public int EditWidth { get; set; }

        public ResizeMode Float { get; set; }

        public int SliderWidth { get; set; } = 8;

        public Brush SliderBrush { get; set; } = Brushes.SteelBlue;

        public Brush MarginBrush { get; set; } = Brushes.DimGray;

        public NumericSpinner()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
        }

        public double Val
        {
            get { return val; }
            set
            {
                double newValue = Math.Max(Min, Math.Min(Max, Float == ResizeMode.Int ? Math.Round(value) : Math.Round(value, Precision)));
                if (newValue == val)
                    return;
                val = newValue;
                Invalidate();
                ValueChanged?.Invoke(val);
            }
        }

        private Rectangle TrackBounds
        {
            get
            {
                Rectangle area = new Rectangle(Padding.Left, Padding.Top, Width - Padding.Horizontal, Height - Padding.Vertical);
                return new Rectangle(area.X + SliderWidth / 2, area.Y + area.Height / 2 - 2, Math.Max(1, area.Width - SliderWidth), 4);
            }
        }

        private int ThumbCenter
        {
            get
            {
                Rectangle track = TrackBounds;
                double range = Max - Min;
                return track.X + (range <= 0 ? 0 : (int)Math.Round((val - Min) / range * track.Width));
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle track = TrackBounds;
            int center = ThumbCenter;
            e.Graphics.FillRectangle(MarginBrush, track);
            e.Graphics.FillRectangle(SliderBrush, track.X, track.Y, center - track.X, track.Height);
            int thumbHeight = Height - Padding.Vertical;
            e.Graphics.FillRectangle(SliderBrush, center - SliderWidth / 2, Padding.Top, SliderWidth, thumbHeight);
        }

        private void SetValueAt(int x)
        {
            Rectangle track = TrackBounds;
            double part = Math.Max(0, Math.Min(1, (double)(x - track.X) / track.Width));
            double steps = Math.Round(part * (Max - Min) / Step);
            Val = Min + steps * Step;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
                return;
            Focus();
            dragging = true;
            SetValueAt(e.X);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragging)
                SetValueAt(e.X);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            dragging = false;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            Val += e.Delta > 0 ? Step : -Step;
        }

        protected override bool IsInputKey(Keys keyData)
        {
            return keyData == Keys.Left || keyData == Keys.Right || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Left)
                Val -= Step;
            else if (e.KeyCode == Keys.Right)
                Val += Step;
        }
    }
}
