using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace App.Panels
{
    /// <summary>
    /// The points strip of the step bar (PointsProgressBarControl): pointNumber points on one line, spread between
    /// the left and right padding. The points before the current one and the line up to it are drawn with the
    /// "front" pens, the rest with the "after" pens; the current point carries its own marker.
    /// </summary>
    public class PointsProgressBar : Control
    {
        private const int PointRadius = 4;
        private const int MarkerRadius = 8;

        private readonly int pointNumber;
        private int currentViewPoint;

        public PointsProgressBar(int pointNumber)
        {
            this.pointNumber = pointNumber;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        /// <summary>The zero-based current point; setting it repaints the strip.</summary>
        public int CurrentViewPoint
        {
            get { return currentViewPoint; }
            set
            {
                if (currentViewPoint == value)
                {
                    return;
                }
                currentViewPoint = value;
                Invalidate();
            }
        }

        /// <summary>The marker around a point already passed.</summary>
        public Pen PointMarkerPen { get; set; }

        /// <summary>The marker around a point still ahead.</summary>
        public Pen AfterPointMarkerPen { get; set; }

        /// <summary>The marker around the current point.</summary>
        public Pen CurrentPointMarkerPen { get; set; }

        /// <summary>The line up to the current point.</summary>
        public Pen LineFrontPen { get; set; }

        /// <summary>The line after the current point.</summary>
        public Pen LineAfterPen { get; set; }

        /// <summary>A point passed or current.</summary>
        public Pen PointPen { get; set; }

        /// <summary>A point still ahead.</summary>
        public Pen AfterPointPen { get; set; }

        private PointF GetPointCenter(int index)
        {
            float left = Padding.Left + MarkerRadius;
            float right = Width - Padding.Right - MarkerRadius;
            float y = Height / 2f;
            if (pointNumber <= 1)
            {
                return new PointF((left + right) / 2f, y);
            }
            return new PointF(left + (right - left) * index / (pointNumber - 1), y);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (pointNumber < 1)
            {
                return;
            }
            Graphics gr = e.Graphics;
            gr.SmoothingMode = SmoothingMode.AntiAlias;
            for (int i = 0; i < pointNumber - 1; i++)
            {
                Pen linePen = i < currentViewPoint ? LineFrontPen : LineAfterPen;
                if (linePen != null)
                {
                    gr.DrawLine(linePen, GetPointCenter(i), GetPointCenter(i + 1));
                }
            }
            for (int i = 0; i < pointNumber; i++)
            {
                PointF center = GetPointCenter(i);
                Pen markerPen = i == currentViewPoint ? CurrentPointMarkerPen : (i < currentViewPoint ? PointMarkerPen : AfterPointMarkerPen);
                if (markerPen != null)
                {
                    gr.DrawEllipse(markerPen, center.X - MarkerRadius, center.Y - MarkerRadius, MarkerRadius * 2, MarkerRadius * 2);
                }
                Pen pointPen = i <= currentViewPoint ? PointPen : AfterPointPen;
                if (pointPen != null)
                {
                    gr.DrawEllipse(pointPen, center.X - PointRadius, center.Y - PointRadius, PointRadius * 2, PointRadius * 2);
                }
            }
        }
    }
}
