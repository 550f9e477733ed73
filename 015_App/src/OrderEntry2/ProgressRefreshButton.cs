/*
 * Draws a round progress indicator: a filled circle, a pie slice, then an outline. The slice
 * starts at the top and sweeps clockwise in proportion to Elapsed over the maximum. While the
 * pointer is over the control, hover colors replace the normal ones. Setting Elapsed repaints at
 * once and resets to zero when the value exceeds the maximum. The brushes and pen are static,
 * shared by all instances, and recreated by a theme handler registered in the static constructor.
 * The control also exposes its screen bounds and a placement direction for tooltip hosting.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace OrderEntry2
{
    [Controls2.ScreenName("TimerRefreshControl")]
    public partial class ProgressRefreshButton : UserControl, Controls2.IToolTipHost
    {
        private System.ComponentModel.Container components = null;


        /// <summary>
        /// AA_BackColor1 and DD_FillPieColor are the normal fills, AA_BackColor2 and
        /// CC_FillPieColor the hover fills.
        /// </summary>
        private static Brush AA_BackColor1;
        private static Pen BB_BackgroundPen;


        private static Brush AA_BackColor2;

        private static Brush CC_FillPieColor;
        private static Brush DD_FillPieColor;



        #region Private members

        /// <summary>
        /// Elapsed caps this only from above: values over BB_MaxValue reset it to 0, and any other
        /// value, negatives included, is stored.
        /// </summary>
        private float AA_Value;
        private float BB_MaxValue;
        private float CC_Interval;
        private bool isMousein;
        private AdvancedControls.TooltipPlacement EE_TooltipDirection;

        #endregion

        #region Properties

        /// <summary>
        /// get/set the current value shown on the control.
        /// </summary>

        public float Elapsed
        {
            get
            {
                return AA_Value;
            }
            set
            {
                // With a maximum of 60, 45 is stored and 61 resets to 0; exactly 60 is kept and
                // draws a full circle.
                if (value > BB_MaxValue)
                {
                    AA_Value = 0;
                }
                else
                {
                    AA_Value = value;
                }
                // Refresh paints synchronously, so each set redraws before returning.
                this.Refresh();

            }
        }
        /// <summary>
        /// the direction in which the popup opens.
        /// </summary>
        public AdvancedControls.TooltipPlacement TooltipDirection
        {
            get { return EE_TooltipDirection; }
            set { EE_TooltipDirection = value; }
        }

        public Rectangle TooltipArea
        {
            get
            {
                // Bounds are in the parent's coordinates, so the parent converts them; without a
                // parent the control's own conversion is used.
                if (this.Parent == null)
                {
                    return RectangleToScreen(Bounds);
                }
                else
                {
                    return Parent.RectangleToScreen(Bounds);
                }
            }
        }
        #endregion
        /// <summary>Constructor  to set the private variables</summary>
        /// <param name="MaxValue">represents the maximum value that will be entered</param>
        /// <param name="Interval">represents the time span of the tooltips elapsed time</param>
        public ProgressRefreshButton(float MaxValue, float Interval)
        {
            InitializeComponent();
            DoubleBuffered = true;
            ResizeRedraw = true;
            // The maximum is the divisor in OnPaint, so a zero maximum makes the sweep infinite or
            // NaN.
            BB_MaxValue = MaxValue;
            CC_Interval = Interval;
        }
        static ProgressRefreshButton()
        {

            // Each theme change replaces every static brush and the pen; the direct call below
            // creates them the first time.
            ThemeManager.Instance.AddThemeChangedHandler(new Core2.SmartCallback(ThemeChanged));

            ThemeChanged();

        }

        static void ThemeChanged()
        {
            var colors = AppContext2.Instance.ThemeColors.Colors;
            AA_BackColor1 = BrushFactory.CreateSolidBrush(colors.TimerRefresh_BackgroundColor_Default);
            BB_BackgroundPen = BrushFactory.CreatePen(colors.TimerRefresh_BorderColor);
            DD_FillPieColor = BrushFactory.CreateSolidBrush(colors.TimerRefresh_FillPieColor_Default);
            AA_BackColor2 = BrushFactory.CreateSolidBrush(colors.TimerRefresh_BackgroundColor_Hover);
            CC_FillPieColor = BrushFactory.CreateSolidBrush(colors.TimerRefresh_FillPieColor_Hover);
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            isMousein = true;

            this.Invalidate();

        }
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            isMousein = false;

            this.Invalidate();

        }
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            //start drawing from 270 degree
            float startangle = 270f;
            //calculate the sweep angle of the indicator
            float endAngle = 360 * (AA_Value / BB_MaxValue);
            //set new rectangle as background
            Rectangle rec = new Rectangle(DisplayRectangle.X, DisplayRectangle.Y, DisplayRectangle.Width - 2, DisplayRectangle.Height - 2);
            // Starting at 270 degrees, Elapsed 15 of a maximum 60 sweeps 90 degrees clockwise,
            // filling the top-right quarter; the 2-pixel shrink keeps the outline's right and
            // bottom edges visible.
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.FillEllipse(isMousein ? AA_BackColor2 : AA_BackColor1, rec);
            // The pie is drawn over the circle and under the outline, so the outline stays on top.
            e.Graphics.FillPie(isMousein ? CC_FillPieColor : DD_FillPieColor, rec, startangle, endAngle);
            e.Graphics.DrawEllipse(BB_BackgroundPen, rec);


        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }



        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

        }
    }
}
