/*
 * Draws a round progress indicator: a filled circle with a pie slice that starts at 270 degrees
 * (the top) and sweeps clockwise by 360 × progress / maxValue degrees. It switches to hover
 * colours while the cursor is over the control. Setting Progress stores a value and repaints at
 * once. The brushes and pen are static and shared by every instance. A static constructor takes
 * them from the theme palette and reads them again on each theme change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using AppSettings;

namespace OrderEntry
{
    public class TimerRefreshControl : UserControl, IToolTipFactory
    {
        private static Brush hoverBackgroundBrush;
        private static Brush hoverFillPieBrush;
        private static Brush backgroundBrush;
        private static Brush fillPieBrush;
        private static Pen borderPen;

        private float progress;
        private bool isHovered;
        private AdvancedControls.TooltipPlacement tooltipDirection;

        /// <summary>
        /// If the stored progress already exceeds maxValue, the stored value becomes 0 instead of
        /// the new value; otherwise the new value is stored. Example: with maxValue 10 and a stored
        /// 11, setting 3 stores 0, and setting 3 again stores 3. Refresh paints synchronously.
        /// </summary>
        public float Progress
        {
            set
            {
                if (this.progress > maxValue)
                {
                    this.progress = 0f;
                }
                else
                {
                    this.progress = value;
                }
                this.Refresh();
            }
            get
            {
                return progress;
            }
        }

        public AdvancedControls.TooltipPlacement TooltipDirection
        {
            set
            {
                tooltipDirection = value;
            }
            get
            {
                return tooltipDirection;
            }
        }

        /// <summary>
        /// Bounds is in parent coordinates, so it is converted through the parent when there is
        /// one.
        /// </summary>
        public System.Drawing.Rectangle TooltipArea
        {
            get
            {
                if (this.Parent == null)
                    return this.RectangleToScreen(this.Bounds);
                else
                    return this.Parent.RectangleToScreen(this.Bounds);
            }
        }

        /// <summary>
        /// MaxValue is the progress at which the pie becomes a full circle.
        /// </summary>
        public TimerRefreshControl(float MaxValue, float Interval)
        {
            InitializeComponent();
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;
            maxValue = MaxValue;
            interval = Interval;
        }

        /// <summary>
        /// Runs once for the type. The direct call fills the shared brushes before any instance
        /// paints, and the handler keeps them in step with later theme changes.
        /// </summary>
        static TimerRefreshControl()
        {
            ThemeManager.Current2().AddThemeChangedHandler(new ThemeChangedHandler(OnThemeChanged));
            OnThemeChanged();
        }

        private static void OnThemeChanged()
        {
            backgroundBrush = ThemeManager.Current2().ThemePalette.TimerRefresh_BackgroundBrush_Default;
            borderPen = ThemeManager.Current2().ThemePalette.TimerRefresh_BorderPen;
            fillPieBrush = ThemeManager.Current2().ThemePalette.TimerRefresh_FillPieBrush_Default;
            hoverBackgroundBrush = ThemeManager.Current2().ThemePalette.TimerRefresh_BackgroundBrush_Hover;
            hoverFillPieBrush = ThemeManager.Current2().ThemePalette.TimerRefresh_FillPieBrush_Hover;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            isHovered = true;
            this.Invalidate();

        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            isHovered = false;
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            float start = 270;
            // Example: progress 15 with maxValue 60 gives a 90-degree slice from the top round to
            // the right.
            float pst = 360.0f * (this.progress / maxValue);

            // The rectangle is 2 pixels smaller in each dimension so the outline fits inside the
            // control at the right and bottom edges.
            Rectangle r = new Rectangle(this.DisplayRectangle.X, this.DisplayRectangle.Y, this.DisplayRectangle.Width - 2, this.DisplayRectangle.Height - 2);
            
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            // The background is drawn first, then the slice, and the outline goes on top so it
            // stays visible over the slice.
            e.Graphics.FillEllipse(isHovered ? hoverBackgroundBrush : backgroundBrush, r);
            e.Graphics.FillPie(isHovered ? hoverFillPieBrush : fillPieBrush, r, start, pst);
            e.Graphics.DrawEllipse(borderPen, r);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Declaration
        private float maxValue;
        private float interval;
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
