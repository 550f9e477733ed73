/*
 * Draws two vertical time markers over a chart window and lets the user drag them with the mouse,
 * with a date plate for each on the time scale. Times are held as tick counts in
 * rangeSettings.dateRangeSticks. Draw picks each stick's Side from their order and calls
 * DrawStick, which turns the time into an x pixel through the window's converter. Mouse down
 * either toggles the shared collapsed state, when it lands on a stick's collapser box, or starts a
 * drag chosen by HitTestStick, which also stores dragOffset. Mouse move then rewrites the dragged
 * stick's time, and mouse up raises RangeChanged once; subclasses hook in through the protected
 * virtual methods.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Charting;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using StickSide = Charting.SeriesKind;

namespace App.CumulativeCharts {
	/// <summary>
	/// Base for a pair of vertical date markers held in rangeSettings.dateRangeSticks; Draw and the mouse
	/// handlers index ffa[0] and ffa[1] directly, so the list must hold two entries once
	/// initialization has run.
	/// </summary>
	public abstract class DateRangeRenderer : ChartIndicatorBase {
        /// <summary>
        /// Index of the stick under the cursor, or -1; it brightens the glow in DrawStick and
        /// decides drawing order in Draw.
        /// </summary>
        private int hoveredIndex;
        private int snapDistance;
        protected AdvancedChartBase chartOwner;
        protected DateRangeSettings rangeSettings;
        protected string rangeName;
        protected Font labelFont;
        private StringFormat verticalFormat;
        private Pen selectionPen;
        /// <summary>
        /// Shared by both sticks: one click on either collapser box hides or shows both rotated
        /// name labels and moves both boxes.
        /// </summary>
        private bool collapsed;
        /// <summary>
        /// Index of the stick being dragged between mouse down and mouse up, or -1 when no drag is
        /// active.
        /// </summary>
        private int draggedIndex;
        /// <summary>
        /// Stick x minus cursor x at hit time, added back during a drag so the stick keeps its
        /// distance from the cursor. Example: a stick at 205 pressed at 200 gives 5, so moving the
        /// cursor to 300 puts the stick at pixel 305.
        /// </summary>
        private double dragOffset;
        /// <summary>
        /// Static, so shared by all instances; LoadThemeImages reloads both images when the base
        /// theme changes.
        /// </summary>
        private static Image rightArrowImage;
        private static Image leftArrowImage;

        /// <summary>
        /// Stays true for the whole drag, since ProcessMouseMove sets hoveredIndex to draggedIndex
        /// while one is active.
        /// </summary>
        public bool IsHovered { get { return hoveredIndex!=-1; } }
     


        public DateRangeRenderer(AdvancedChartBase chart, DateRangeSettings settings)
        {
            hoveredIndex = -1;
            snapDistance = 10;
            chartOwner = chart;
            rangeSettings = settings;
            verticalFormat = new StringFormat();
            verticalFormat.FormatFlags = StringFormatFlags.DirectionRightToLeft | StringFormatFlags.DirectionVertical;
            selectionPen = new Pen(Color.Empty);
            selectionPen.SetLineCap(LineCap.Round, LineCap.Round, DashCap.Round);
            selectionPen.Width = 13;

            // Fills the list only when it is empty, so sticks loaded with the settings keep their
            // times. A subclass override of InitializeDateRange runs here, before that subclass's
            // own constructor body.
            if (settings.dateRangeSticks.Count == 0)
                InitializeDateRange();
            draggedIndex = -1;
            // Called last so labelFont is set before any drawing, since DrawStick reads
            // labelFont.Height directly.
            ThemeChanged();
        }

       
        /// <summary>
        /// Raised with the two stick times in ticks after SetRange and at the end of a drag, and
        /// only while Visible.
        /// </summary>
        public event Action<double, double> RangeChanged;
       
        /// <summary>The range's settings (its two sticks).</summary>
        protected DateRangeSettings RangeData => rangeSettings;
        public DateRangeSettings RangeSeries => rangeSettings;
        public DateRangeSettings Settings => rangeSettings;

        /// <summary>The inset of a new range from each side of the window, in percent of its width.</summary>
        protected const int SPACE_PART = 10;

        /// <summary>Sets the range between two times (ticks), checked against the window's bars when pc is given.</summary>
        public virtual void SetRange(double from, double to, CoordinateConverter pc = null)
        {
            // Tops the list up to two sticks before indexes 0 and 1 are written; pc is not read
            // here. Example: SetRange(t2, t1) with t2 > t1 stores t1 in stick 0 and t2 in stick 1.
            InitializeDateRange();
            SetData(0, Math.Min(from, to));
            SetData(1, Math.Max(from, to));
            FireOnRangeChanged();
        }

        protected virtual bool DrawName(DateRangeStick stick) { return true; }

        /// <summary>Puts the two sticks of a new range in place (the range subclasses set their own defaults).</summary>
        protected virtual void InitializeDateRange()
        {
            while (rangeSettings.dateRangeSticks.Count < 2)
                rangeSettings.dateRangeSticks.Add(new DateRangeStick());
        }

        /// <summary>Stores a stick's time (bar time as a number).</summary>
        protected virtual void SetData(int index, double data)
        {
            rangeSettings.dateRangeSticks[index].Data = data;
        }

        /// <summary>A stick's time as label text.</summary>
        protected virtual string GetFormatedData(double data)
        {
            // Zero or below means unset and gives empty text; any other value is read as DateTime
            // ticks and formatted with the culture's general short "g" pattern.
            return data <= 0 ? string.Empty : new DateTime((long)data).ToString("g");
        }

        /// <summary>The font of the sticks' labels.</summary>
        protected virtual Font ScaleFont()
        {
            // Falls back to the app's default font while labelFont is null.
            return labelFont ?? AppHost.AppContext2.GetInstance().FontList.GetDefaultFont();
        }

        /// <summary>Whether the range between the sticks is long enough to keep (any length by default).</summary>
        protected virtual bool CheckPeriodLenth(CoordinateConverter pc)
        {
            // ProcessMouseMove puts the previous time back whenever this returns true, so this
            // default never undoes a move.
            return false;
        }

        /// <summary>Keeps the sticks off the window's last bars (nothing by default).</summary>
        protected virtual void CheckZeroBar(ChartWindow window)
        {
        }

        /// <summary>Reports a moved range (RangeChanged with the two stick times).</summary>
        protected virtual void FireOnRangeChanged()
        {
            // The count check keeps this from indexing the list before it holds two sticks.
            if (rangeSettings.dateRangeSticks.Count >= 2)
                RaiseRangeChanged(rangeSettings.dateRangeSticks[0].Data, rangeSettings.dateRangeSticks[1].Data);
        }

        protected void RaiseRangeChanged(double value1, double value2)
        {
            
           if (RangeChanged!=null && Visible) RangeChanged(value1, value2);
        }
      
        /// <summary>
        /// Stores the stick's collapser box in stick.CollapserRect, which the mouse handlers
        /// hit-test, so a stick skipped as off-screen keeps its last box. Any exception while
        /// drawing is logged and the rest of this stick is not drawn.
        /// </summary>
        public void DrawStick(DateRangeStick stick, Graphics gr, ChartWindow window)
        {
            try
            {
                Rectangle areaRect = window.ClientRectangle;
                gr.SetClip(areaRect);
                Color borderColor = Color.FromArgb(200, rangeSettings.Color);
                // Alpha 150 while any stick is hovered and 50 otherwise, used for the 7-pixel glow
                // line.
                Color fillColor = Color.FromArgb(IsHovered ? 150 : 50, rangeSettings.Color);

                int sx =(int)window.fie.TimeToPixel((decimal)stick.Data,null);
                // Label height plus 2, used both as the box width and as the off-screen margin.
                int gum = labelFont.Height+2;
                int length = 80;
                // Skips sticks more than gum pixels past either side. Example: with width 500 and
                // gum 14, sx 510 is still drawn while sx 515 is skipped, and on the left only sx
                // below -14 is skipped.
                if (sx < 0 && sx + gum < 0 || (sx > areaRect.Width && sx - gum > areaRect.Width))
                    return;

                // The box is 15 pixels high and gum wide, sitting 35 pixels below the top, or 35 +
                // 80 + 8 = 123 pixels when expanded, so the rotated label fits above it.
                stick.CollapserRect = new Rectangle(sx - labelFont.Height / 2 - 1, areaRect.Top + 35 + (collapsed ? 0 : length + 8), gum, 15);
                // A frame of the same width runs from the window top down to the bottom of the
                // box, enclosing the label area.
                Rectangle collapserRect = new Rectangle(stick.CollapserRect.X, areaRect.Top, stick.CollapserRect.Width, stick.CollapserRect.Bottom - areaRect.Top);
                
                
                // Starts at the box bottom so the line does not cross the box.
                gr.DrawLine(rangeSettings.pen, sx, stick.CollapserRect.Bottom, sx, areaRect.Bottom);
                gr.DrawLine(new Pen(fillColor, 7), sx, stick.CollapserRect.Bottom, sx, areaRect.Bottom);

                AppHost.AppContext2.DrawRoundedRectangle(gr, collapserRect, 2, (string)null, borderColor, borderColor, ThemeManager.Instance.ActiveTheme.Colors.Chart_TimeScalePlateBackgroundColor, rangeSettings.pen, false, null, null, false, false);

                AppHost.AppContext2.DrawRoundedRectangle(gr, stick.CollapserRect, 2, "...", rangeSettings.Color, rangeSettings.Color, ThemeManager.Instance.ActiveTheme.Colors.Chart_TimeScalePlateBackgroundColor, rangeSettings.pen, false, null, null, false, false);

                // Side is set in Draw just before this call; Stop gets the right arrow and Take
                // the left one, at a fixed y of 25.
                if (stick.Side == StickSide.Stop)
                {
                    gr.DrawImageUnscaled(rightArrowImage, sx - rightArrowImage.Width / 2, 25);
                }
                else if (stick.Side == StickSide.Take)
                {
                    gr.DrawImageUnscaled(leftArrowImage, sx - leftArrowImage.Width / 2, 25);
                }

             
                // "..." is drawn in the upper half of the box, two pixels down.
                Rectangle labelRect = stick.CollapserRect;
                labelRect.Y += 2;
                labelRect.Height /= 2;
                gr.DrawString("...", ScaleFont(), new SolidBrush(Color.White), labelRect, global::Localization.TextFormats.CenterCenter);

                if (!collapsed)
                {
                    GraphicsState oldMatrix = gr.Save();
                    Matrix rotate270 = new Matrix();
                    // Rotating 270 degrees about the stick's top point makes the text run upward
                    // along the line. The DrawString point is in the rotated frame, hence the
                    // offset by length and font height, and the saved state is restored so later
                    // drawing is unrotated.
                    rotate270.RotateAt(270, new PointF(sx, areaRect.Top), MatrixOrder.Append);
                    gr.Transform = rotate270;
                    // rangeName is included only when DrawName allows it, followed in every case
                    // by the stick's AdditionalText.
                    string text = (DrawName(stick) ? rangeName : "") + stick.AdditionalText;
                    gr.DrawString(text, labelFont, new SolidBrush(Color.White), new Point(sx - length - labelFont.Height - 24, areaRect.Top - labelFont.Height / 2), new StringFormat());
                    gr.Restore(oldMatrix);
                }

                // The window clip is dropped because the date plate is drawn under the time
                // scale's own clip.
                gr.ResetClip();

                string str = GetFormatedData(stick.Data);

                // The cast throws when the owner is not a ChartControl; the catch below then logs
                // it.
                Rectangle areaRect2 = ((ChartControl)chartOwner).TimeScaleRect;
                gr.SetClip(areaRect2);
                var size = gr.MeasureString(str, labelFont);
                // Five pixels of padding around the date text.
                size.Width += 5;

                Rectangle rect = new Rectangle(sx - (int)(size.Width / 2), areaRect2.Top, (int)size.Width, areaRect2.Height);
                rect.Inflate(0, -1);
                // The plate is drawn only when it lies wholly inside the window's left and right
                // bounds, so a stick near an edge shows no date.
                if (rect.Left > areaRect.Left && rect.Right < areaRect.Right)
                {

                    AppHost.AppContext2.DrawRoundedRectangle(gr, rect, 2, (string)null, borderColor, borderColor, ThemeManager.Instance.ActiveTheme.Colors.Chart_TimeScalePlateBackgroundColor, rangeSettings.pen, false, null, null, false, false);

                    rect.Y++;
                    gr.DrawString(str, labelFont, new SolidBrush(Color.White), rect, global::Localization.TextFormats.CenterCenter);
                }
                gr.ResetClip();
            }
            catch (Exception e) { com.TalnoNor.Trading.util.Utils.LogException(e, "AdvancedChartRangeRenderer::DrawLine"); }
        }

        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {      
            // Reacts only in the main window and only while visible.
            if (Visible && e.CursorInObject!=null && e.CursorInObject.IsMainWindow)
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    // Collapser boxes are tested before the lines, so a click on a box toggles
                    // collapsed and never starts a drag.
                    foreach (var stick in rangeSettings.dateRangeSticks)
                    {
                        if (stick.CollapserRect.Contains(e.Location))
                        {                            
                            collapsed = !collapsed;
                            return true;
                        }
                    }

                    // HitTestStick also sets dragOffset for ProcessMouseMove; the event is claimed
                    // only when a drag starts.
                    draggedIndex = HitTestStick(e);
                    return draggedIndex != -1;
                }
            }
            return false;
        }
       
        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            if (Visible && e.CursorInObject != null && e.CursorInObject.IsMainWindow)
            {
                // During a drag the dragged stick stays hovered even when the cursor runs ahead of
                // it.
                hoveredIndex = draggedIndex != -1 ? draggedIndex : HitTestStick(e);

                if (draggedIndex != -1 && e.CursorInObject != null)
                {
                    // The old time is kept so a move rejected by CheckPeriodLenth can be undone.
                    double input = rangeSettings.dateRangeSticks[draggedIndex].Data;
                    // The cursor x plus dragOffset is converted back to a time, which keeps the
                    // grab point under the cursor.
                    SetData(draggedIndex, (double)e.CursorInObject.PointsConverter.PixelToTime(e.X + dragOffset));


                    if (CheckPeriodLenth(e.CursorInObject.PointsConverter as CoordinateConverter))
                        SetData(draggedIndex, input);

                    // With fff set, CheckZeroBar runs on the window and then both sticks take the
                    // dragged stick's time, so they move as one; Draw then paints only stick 0.
                    if (rangeSettings.fff)
                    {
                        CheckZeroBar(e.CursorInObject);
                        rangeSettings.dateRangeSticks[1].Data = rangeSettings.dateRangeSticks[0].Data = rangeSettings.dateRangeSticks[draggedIndex].Data;                        
                    }        
                    e.fat = true;
                }
                return base.ProcessMouseMove(e);
            }
            return false;
        }

        public override bool ProcessMouseUp(ChartHitMouseEventArgs e)
        {
            if (Visible)
            {
                // RangeChanged fires once per drag at release, not on each move. draggedIndex is
                // cleared even when hidden, so a drag cannot carry over.
                if (draggedIndex != -1)
                    FireOnRangeChanged();                        
            }
            draggedIndex = -1;
            return base.ProcessMouseUp(e);
        }

       

        public override void ProcessMouseLeave(EventArgs e)
        {
            // Clearing the hover returns the glow to its dim alpha.
            hoveredIndex = -1;           
            base.ProcessMouseLeave(e);
        }
              
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer,object advParams = null)
        {
            if (!Visible) return;
            // A zero time in either stick means unset, so nothing is drawn; indexes 0 and 1 must
            // both exist.
            if (rangeSettings.dateRangeSticks[0].Data == 0 || rangeSettings.dateRangeSticks[1].Data == 0) return;

            if (rangeSettings.fff)
            {
                rangeSettings.dateRangeSticks[0].Side = StickSide.Stop;
                rangeSettings.dateRangeSticks[1].Side = StickSide.Stop;
                DrawStick(rangeSettings.dateRangeSticks[0], gr, window);
                return;
            }

            // Side follows time order, not index: the earlier stick gets Stop and the later one
            // Take. With equal times stick 0 gets Stop and stick 1 Take.
            if (rangeSettings.dateRangeSticks[0].Data > rangeSettings.dateRangeSticks[1].Data)
            {
                rangeSettings.dateRangeSticks[0].Side = StickSide.Take;
                rangeSettings.dateRangeSticks[1].Side = StickSide.Stop;
            }
            else
            {
                rangeSettings.dateRangeSticks[0].Side = StickSide.Stop;
                rangeSettings.dateRangeSticks[1].Side = StickSide.Take;
            }

            // The hovered stick is drawn last so it paints over the other where they overlap;
            // hover on stick 1 falls to the else branch, which already draws it last.
            if (hoveredIndex == 0)
            {
                DrawStick(rangeSettings.dateRangeSticks[1], gr, window);
                DrawStick(rangeSettings.dateRangeSticks[0], gr, window);
            }
            else
            {
                DrawStick(rangeSettings.dateRangeSticks[0], gr, window);
                DrawStick(rangeSettings.dateRangeSticks[1], gr, window);
            }           
        }
        
        internal override Cursor GetCursor(ChartHitMouseEventArgs e)
        {
            // Collapser boxes are tested only while a stick is near the cursor or being dragged:
            // Hand over a box, vertical split anywhere else.
            if (e.CursorInObject != null && e.CursorInObject.IsMainWindow && Visible && (draggedIndex != -1 || HitTestStick(e) != -1))
            {
                foreach (var stick in rangeSettings.dateRangeSticks)
                {
                    if (stick.CollapserRect.Contains(e.Location))
                    {
                        return Cursors.Hand;
                    }
                }
                
                return Cursors.VSplit;
            }
            return base.GetCursor(e);
        }

        internal override ChartTooltip GetTooltip(ChartHitMouseEventArgs e)
        {
            if (e.CursorInObject != null && e.CursorInObject.IsMainWindow && Visible && (draggedIndex != -1 || HitTestStick(e) != -1))
            {
                foreach (var stick in rangeSettings.dateRangeSticks)
                {
                    if (stick.CollapserRect.Contains(e.Location))
                    {
                        // The tooltip text flips with the collapsed state and is anchored to the
                        // hovered box.
                        return new ChartTooltip(collapsed ? Localization2.Translate("chart.DateRangeRenderer.UnCollapse") : Localization2.Translate("chart.DateRangeRenderer.Collapse"), TooltipTypes.TooltipAlignment.DateRange, stick.CollapserRect);
                    }
                }
            }
            return base.GetTooltip(e);
        }
       
        int HitTestStick(ChartHitMouseEventArgs e)
        {
            // Nothing is hit outside the window's client area.
            if (e.CursorInObject==null || e.CursorInObject!=null && !e.CursorInObject.ClientRectangle.Contains(e.Location))
                return -1;

            // Returns the first stick within 10 pixels, in list order, so stick 0 wins when both
            // are close. dragOffset is overwritten on each pass, so after a miss it holds the last
            // stick's offset.
            for(int i=0;i<rangeSettings.dateRangeSticks.Count;i++)
            {
                long sx2 = (long)e.CursorInObject.PointsConverter.TimeToPixel((decimal)rangeSettings.dateRangeSticks[i].Data, null);
                dragOffset = sx2 - e.X;
                if (Math.Abs(dragOffset) <= 10)
                    return i;
            }

            return -1;
        }

     
        /// <summary>
        /// labelFont is assigned twice, so it ends as the label font; the selection pen takes the
        /// theme's selection color.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            labelFont = AppHost.AppContext2.GetInstance().FontList.GetDefaultFont();
            selectionPen.Color = ThemeManager.Instance.ActiveTheme.Colors.Chart_ToolsSelectionColor;
            labelFont = AppHost.AppContext2.GetInstance().FontList.GetLabelFont();
        }
        /// <summary>
        /// Loads the arrow images once per type and registers LoadThemeImages with the theme
        /// manager so they reload when the base theme changes.
        /// </summary>
        static DateRangeRenderer()
        {
            LoadThemeImages();
            ThemeManager.Instance.AddBaseThemeHandler(LoadThemeImages, false);
        }
        static void LoadThemeImages()
        {
            leftArrowImage = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.advanced_chart.7x7_date_range_arrow_left.png", false);
            rightArrowImage = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.advanced_chart.7x7_date_range_arrow_right.png", false);
        }
    }
}
