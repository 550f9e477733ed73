using System;
using System.Drawing;
using System.Windows.Forms;

namespace TradingIdeas2
{
    /// <summary>
    /// The time an idea has left (d hh:mm:ss), with a thin bar under it that shrinks from the longest
    /// time the label was given to zero; an expired idea (zero time) shows neither.
    /// </summary>
    public class LifeTimeLabel : Control
    {
        private const int BarHeight = 2;

        private TimeSpan remainingTime = TimeSpan.Zero;
        private TimeSpan longestTime = TimeSpan.Zero;

        public LifeTimeLabel()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public Brush BackgroundBrush { get; set; }
        public Brush ProgressBrush { get; set; }
        public Brush ForegroundBrush { get; set; }

        public TimeSpan RemainingTime
        {
            get { return remainingTime; }
            set
            {
                TimeSpan time = value < TimeSpan.Zero ? TimeSpan.Zero : value;
                if (time > longestTime)
                    longestTime = time;
                if (time == remainingTime)
                    return;
                remainingTime = time;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle area = ClientRectangle;
            if (BackgroundBrush != null)
                e.Graphics.FillRectangle(BackgroundBrush, area);
            if (remainingTime <= TimeSpan.Zero)
                return;
            string text = remainingTime.Days > 0
                ? string.Format("{0}d {1:00}:{2:00}:{3:00}", remainingTime.Days, remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds)
                : string.Format("{0:00}:{1:00}:{2:00}", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center })
            {
                e.Graphics.DrawString(text, Font, ForegroundBrush ?? SystemBrushes.ControlText, new RectangleF(area.X, area.Y, area.Width, area.Height - BarHeight), format);
            }
            if (ProgressBrush != null && longestTime > TimeSpan.Zero)
            {
                int width = (int)(area.Width * (remainingTime.TotalSeconds / longestTime.TotalSeconds));
                e.Graphics.FillRectangle(ProgressBrush, area.Right - width, area.Bottom - BarHeight, width, BarHeight);
            }
        }
    }
}
