/*
 * Lets the user pick a sub-range of a time span by dragging two handles, or the band between them,
 * across a painted timeline strip, while two date pickers stay in step. RangeStart and RangeEnd
 * set the full span, from which period (ticks per pixel) is derived. The setters, mouse handlers
 * and picker handlers all convert between times and handle X positions through
 * GetXCoordinateForTime and GetTimeForXCoordinate. The handle rectangles are the shared state that
 * SetScrollingSpace and the Paint handler build on. Set the range before the selection, since
 * positions depend on period.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Core2;
using Resources;

namespace OrderEntry2
{
    public class TimeIntervalSelector : UserControl, IThemeSupport
    {
        /// <summary>
        /// Timeline strip: the tick lines, band and handles are painted on it, and its width is the
        /// divisor for period.
        /// </summary>
        private App.Trading.Ui.BufferedPanel scrollingPanel;
        private AdvancedLabel fromLabel;
        private AdvancedLabel toLabel;
        private AdvancedDateTimePicker fromDatePicker;
        private AdvancedDateTimePicker toDatePicker;

        private bool showLabels;
        private bool compactLayout;
        private bool intradayModeOn;

        private DateTime maxDataEndTime;
        private DateTime maxDataStartTime;
        private DateTime startScrollDateTime;
        private DateTime endScrollDateTime;
        /// <summary>
        /// Full span RangeEnd minus RangeStart, or TimeSpan.MinValue in compact layout.
        /// </summary>
        private TimeSpan timeInterval;
        /// <summary>
        /// Ticks per pixel of strip width, truncated by integer division; it is negative when
        /// timeInterval is negative, and GetTimeForXCoordinate then returns DateTime.MinValue.
        /// </summary>
        private long period;

        private int handleWidth;

        /// <summary>
        /// Handle rectangles in strip coordinates: the left handle's X marks the selected start and
        /// the right handle's Right edge marks the selected end.
        /// </summary>
        private Rectangle leftSlider;
        private Rectangle rightSlider;
        /// <summary>
        /// Band between the handles, rebuilt by SetScrollingSpace and used both for painting and
        /// for hit-testing band drags.
        /// </summary>
        private Rectangle scrollBar;
        private Color contentColor;
        private object styleSet;
        private Image scrollImage;
        private ToolTip toolTip;
        /// <summary>
        /// During a drag, the distance from the grabbed rectangle's left edge to the cursor, so
        /// point.X minus it gives the new left edge; reset to 0 on mouse up.
        /// </summary>
        private int mouseDownX;
        /// <summary>
        /// Horizontal distance from the cursor to the grabbed rectangle's right edge; point.X plus
        /// this value gives the rectangle's new right edge while dragging.
        /// </summary>
        private int mouseDownY;
        /// <summary>
        /// Drag mode flags: mouse down sets at most one of the three and mouse up clears it.
        /// </summary>
        private bool scrollBarMoving;
        private bool moveStart;
        private bool moveEnd;
        /// <summary>
        /// Set just before code assigns a picker Value, so that picker's ValueChanged handler skips
        /// moving the handle; the handler clears it again.
        /// </summary>
        private bool dateChangedInternal;

        /// <summary>
        /// Number of tick lines drawn across the strip, also used as the divisor for their spacing.
        /// </summary>
        private int arrowHeight;

        public bool ShowLabels
        {
            get { return showLabels; }
            set
            {                
                showLabels = value;
                
                // With the default 54 px height the strip is 26 px tall when labels are shown and
                // 52 px when they are not; SetDrawingSpace then makes the handles 6 px shorter
                // than the strip.
                if (showLabels)
                {
                    scrollingPanel.Height = this.Height - 28;
                }
                else
                {
                    scrollingPanel.Height = this.Height - 2;
                }
                   

                fromLabel.Visible = toLabel.Visible = showLabels;
                SetDrawingSpace();
            }
        }


        public bool CompactLayout
        {
            get { return compactLayout; }
            set
            {
                compactLayout = value;
                
                if (compactLayout)
                {
                    // Compact layout hides the strip and moves the label row up to the panel's X
                    // plus 10, which is 11 with the default location (1,1), compared with 34 below
                    // the strip.
                    scrollingPanel.Visible = false;
                    // The pickers are created in the constructor after InitializeComponent, so
                    // they are checked before being positioned.
                    if (fromDatePicker != null && toDatePicker != null)
                    {
                        fromLabel.Location = new Point(fromLabel.Location.X, scrollingPanel.Location.X + 10);
                        toLabel.Location = new Point(toLabel.Location.X, scrollingPanel.Location.X + 10);

                        // The from picker sits right after its label, the to picker is
                        // right-aligned at 140 px wide, and toLabel goes 22 px left of it; the
                        // constructor and SizeChanged repeat these placements.
                        fromDatePicker.Bounds = new Rectangle(fromLabel.Right, fromLabel.Location.Y - 2, 140, 25);
                        toDatePicker.Bounds = new Rectangle(this.Right - 140, toLabel.Location.Y - 2, 140, 25);
                        toLabel.Location = new Point(toDatePicker.Location.X - 22, toLabel.Location.Y);                    

                    }
                }
                else
                {
                    scrollingPanel.Visible = true;
                    if (fromDatePicker != null && toDatePicker != null)
                    {
                        fromLabel.Location = new Point(fromLabel.Location.X, scrollingPanel.Bottom + 5);
                        toLabel.Location = new Point(toLabel.Location.X, scrollingPanel.Bottom + 5);

                        fromDatePicker.Bounds = new Rectangle(fromLabel.Right, fromLabel.Location.Y - 2, 140, 25);
                        toDatePicker.Bounds = new Rectangle(this.Right - 140, toLabel.Location.Y - 2, 140, 25);
                        toLabel.Location = new Point(toDatePicker.Location.X - 22, toLabel.Location.Y);
                    }
                }
                
            }
        }


        public int HandleWidth
        {
            get { return handleWidth; }
            private set
            {
                // Zero, negative or unchanged widths are ignored, and both handles are given the
                // same width.
                if (value != handleWidth && value > 0)
                {
                    handleWidth = value;
                    leftSlider.Width = rightSlider.Width = handleWidth;
                }
            }
        }


        //start datetime of current data collection
        public DateTime RangeStart
        {
            get { return maxDataStartTime; }
            set
            {
                maxDataStartTime = value;
                // Compact layout stores TimeSpan.MinValue, which makes period negative so handle
                // positions yield no time. While RangeEnd is still unset, as in the constructor
                // where RangeStart is assigned first, the span is temporarily negative.
                TimeInterval = compactLayout ? TimeSpan.MinValue : maxDataEndTime - maxDataStartTime;

                if (fromDatePicker != null)
                {
                    if (compactLayout)
                    {
                        // In compact layout neither picker is bounded below by the range start.
                        fromDatePicker.MinDate = DateTime.MinValue;
                        toDatePicker.MinDate = DateTime.MinValue;
                    }
                    else
                    {
                        // Outside compact layout the pickers can't go before midnight of the range
                        // start day.
                        fromDatePicker.MinDate = toDatePicker.MinDate = RangeStart.Date;
                    }
                }
            }
        }


        public DateTime RangeEnd
        {
            get { return maxDataEndTime; }
            set
            {
                maxDataEndTime = value;
                TimeInterval = compactLayout ? TimeSpan.MinValue : maxDataEndTime - maxDataStartTime;

                if (toDatePicker != null)
                {
                    if (compactLayout)
                    {
                        fromDatePicker.MaxDate = DateTime.MaxValue;
                        toDatePicker.MaxDate = DateTime.MaxValue;
                    }
                    else
                    {
                        // The upper bound is the exact range end time, not just its date.
                        fromDatePicker.MaxDate = toDatePicker.MaxDate = RangeEnd;
                    }
                }
            }
        }
        
        
        public DateTime SelectedStart
        {
            get { return startScrollDateTime; }
            set
            {
                startScrollDateTime = value;

                // Places the left handle so its left edge lands on the time (where the start is
                // read back), clamped to 0 near the range start.
                int xCoordinate = GetXCoordinateForTime(startScrollDateTime);
                leftSlider.X = xCoordinate > 0 ? xCoordinate : 0;

                // The flag is set before the picker write so FromDatePickerValueChanged doesn't
                // recompute the handle that was just placed.
                dateChangedInternal = true;
                fromDatePicker.Value = SelectedStart;

                SetScrollingSpace();
                scrollingPanel.Invalidate();
            }
        }


        public DateTime SelectedEnd
        {
            get { return endScrollDateTime; }
            set
            {
                endScrollDateTime = value;

                // Subtracting the width puts the right handle's right edge on the time, which is
                // where MouseUp reads the end back.
                rightSlider.X = GetXCoordinateForTime(endScrollDateTime) - rightSlider.Width;

                dateChangedInternal = true;
                toDatePicker.Value = endScrollDateTime;

                SetScrollingSpace();
                scrollingPanel.Invalidate();
            }
        }


        /// <summary>
        /// Полный интервал данных; также пересчитывает число тиков на пиксел
        /// </summary>
        private TimeSpan TimeInterval
        {
            get { return timeInterval; }
            set
            {
                timeInterval = value;
                // Example: a one-day span of 864,000,000,000 ticks over a 279 px strip gives
                // 3,096,774,193 ticks, about 5 minutes, per pixel.
                period = timeInterval.Ticks / scrollingPanel.Width;
            }
        }

        
        public TimeIntervalSelector()
        {
            arrowHeight = 20;
            showLabels = true;
            timeInterval = new TimeSpan(0);


            InitializeComponent();


            // Applies the style font to every control InitializeComponent added; the pickers are
            // created later and are not in Controls yet.
            foreach (Control control in this.Controls)
            {
                control.Font = AppContext2.Current2().GetStyle().GetFont();
            }
            this.DoubleBuffered = true;
            this.SizeChanged += TimeIntervalSelector_SizeChanged;


            fromLabel.Text = Localizer.GetString("screen.HistoryDataManager.Load.From");
            toLabel.Text = Localizer.GetString("screen.HistoryDataManager.Load.To");


            scrollImage = Localizer.GetImage("resources.Chart.chartScrollBorder.png");


            scrollingPanel.Paint += scrollingPanel_DrawScrollPanel;

            scrollingPanel.MouseDown += scrollingPanel_MouseDown;
            scrollingPanel.MouseUp += scrollingPanel_MouseUp;
            scrollingPanel.MouseMove += scrollingPanel_MouseMove;

            scrollingPanel.MouseDoubleClick += scrollingPanel_MouseDoubleClick;


            // The pickers are positioned from the labels, so they must be created after
            // InitializeComponent has built those labels.
            fromDatePicker = new AdvancedDateTimePicker(false);
            this.Controls.Add(fromDatePicker);
            fromDatePicker.Bounds = new Rectangle(fromLabel.Right, fromLabel.Location.Y - 2, 140, 25);
            fromDatePicker.Format = DateTimePickerFormat.Custom;
            fromDatePicker.CustomFormat = Utils.ToString(DateFormatKey.min1);
            fromDatePicker.ValueChanged += FromDatePickerValueChanged;


            toDatePicker = new AdvancedDateTimePicker(false);
            this.Controls.Add(toDatePicker);
            toDatePicker.Bounds = new Rectangle(this.Right - 140, toLabel.Location.Y - 2, 140, 25);
            toDatePicker.Format = DateTimePickerFormat.Custom;
            toDatePicker.CustomFormat = Utils.ToString(DateFormatKey.min1);
            toDatePicker.ValueChanged += ToDatePickerValueChanged;

            toLabel.Location = new Point(toDatePicker.Location.X - 22, toLabel.Location.Y);


            // handleWidth starts at 0, so the setter accepts 6. Arrange then puts the left handle
            // at 0 and the right handle at the strip width minus 6, which is 273 for 279 px.
            HandleWidth = 6;
            Arrange();
            SetDrawingSpace();


            ThemeChanged();
        }

        /// <summary>
        /// Конструктор для изменения времени начала, конца и типа данных
        /// </summary>
        public TimeIntervalSelector(DateTime startDate, DateTime endDate, bool intradayMode)
            : this()
        {
            // RangeStart is assigned before RangeEnd, and once RangeEnd is set period reflects the
            // full span.
            RangeStart = startDate;
            RangeEnd = endDate;

            intradayModeOn = intradayMode;            
            // Intraday data shows hours and minutes; otherwise the pickers show only the day,
            // replacing the localized format set by the base constructor.
            if (intradayModeOn)
            {
                fromDatePicker.CustomFormat = "ddMMMyyyy HH:mm";
                toDatePicker.CustomFormat = "ddMMMyyyy HH:mm";
            }
            else
            {
                fromDatePicker.CustomFormat = "ddMMMyyyy";
                toDatePicker.CustomFormat = "ddMMMyyyy";
            }
        }

        /// <summary>
        /// Removes each handler the constructor attached to this control, the strip and both
        /// pickers, so no events reach these methods afterwards.
        /// </summary>
        public void DetachHandlers()
        {
            this.SizeChanged -= TimeIntervalSelector_SizeChanged;
            if (scrollingPanel != null)
            {
                scrollingPanel.Paint -= scrollingPanel_DrawScrollPanel;
                scrollingPanel.MouseDown -= scrollingPanel_MouseDown;
                scrollingPanel.MouseUp -= scrollingPanel_MouseUp;
                scrollingPanel.MouseMove -= scrollingPanel_MouseMove;
                scrollingPanel.MouseDoubleClick -= scrollingPanel_MouseDoubleClick;                
            }
            if (toDatePicker != null)
            {
                toDatePicker.ValueChanged -= ToDatePickerValueChanged;
            }
            if (fromDatePicker != null)
            {
                fromDatePicker.ValueChanged -= FromDatePickerValueChanged;
            }

        }


        private void scrollingPanel_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Selects the whole range through the public setters, which place both handles, update
            // the pickers and repaint.
            SelectedEnd = RangeEnd;
            SelectedStart = maxDataStartTime;
        }


        private void scrollingPanel_MouseDown(object sender, MouseEventArgs e)
        {
            // Right clicks never start a drag.
            if (e.Button == MouseButtons.Right)
                return;
            Point point = e.Location;

            // Handles are tested before the band, and because the band overlaps each handle by one
            // pixel, a press on that pixel grabs the handle. The two offsets record where inside
            // the rectangle the press landed.
            if (leftSlider.Contains(point))
            {
                moveStart = true;
                mouseDownX = point.X - leftSlider.X;
                mouseDownY = leftSlider.Right - point.X;
            }
            
            else if (rightSlider.Contains(point))
            {
                moveEnd = true;
                mouseDownX = point.X - rightSlider.X;
                mouseDownY = rightSlider.Right - point.X;
            }
            
            else if (scrollBar.Contains(point))
            {
                scrollBarMoving = true;
                mouseDownX = point.X - scrollBar.X;
                mouseDownY = scrollBar.Right - point.X;
            }
        }


        private void scrollingPanel_MouseMove(object sender, MouseEventArgs e)
        {
            Point point = e.Location;

            //Меняет иконку при нахождении курсора над указанными областями
            if (leftSlider.Contains(point) || rightSlider.Contains(point))
            {
                this.Cursor = Cursors.VSplit;
            }
            
            else if (scrollBar.Contains(point))
            {
                this.Cursor = Cursors.SizeWE;
            }
            
            else
            {
                this.Cursor = Cursors.Default;
            }

            DateTime value;

            // The left handle follows the cursor only while its right edge stays left of the right
            // handle, and it is pinned at 0 past the strip's left edge. Example: grabbing 2 px
            // into a 6 px handle (mouseDownX 2, mouseDownY 4) with the cursor at 100 puts the
            // handle at 98, which is accepted if the right handle starts beyond 104.
            if (moveStart)
            {                
                if (point.X + mouseDownY < rightSlider.X)
                {
                    if (point.X - mouseDownX > scrollingPanel.ClientRectangle.X)
                    {
                        leftSlider.X = point.X - mouseDownX;
                    }
                    else
                    {
                        leftSlider.X = 0;
                    }

                    // The picker is updated live during the drag; startScrollDateTime is committed
                    // only on mouse up.
                    dateChangedInternal = true;
                    value = GetTimeForXCoordinate(leftSlider.X);
                    if (value != DateTime.MinValue)
                        fromDatePicker.Value = value;

                    scrollingPanel.Invalidate();
                }
            }
            else if (moveEnd)
            {
                // This mirrors the left-handle case: the right handle's left edge must stay past
                // the left handle, and its right edge is pinned to the strip's right side.
                if (point.X - mouseDownX > leftSlider.Right)
                {
                    if (point.X + mouseDownY < scrollingPanel.ClientRectangle.Right)
                    {
                        rightSlider.X = point.X - mouseDownX;
                    }
                    else
                    {
                        rightSlider.X = scrollingPanel.ClientRectangle.Right - rightSlider.Width;
                    }

                    dateChangedInternal = true;
                    value = GetTimeForXCoordinate(rightSlider.Right);
                    if (value != DateTime.MinValue)
                        toDatePicker.Value = value;

                    scrollingPanel.Invalidate();

                }
            }
            else if (scrollBarMoving)
            {
                // A band drag moves both handles with the cursor while the band fits between the
                // strip's edges; if the whole range is already selected, it does nothing.
                if (point.X - mouseDownX > scrollingPanel.ClientRectangle.X)
                {
                    if (point.X + mouseDownY + rightSlider.Width < scrollingPanel.ClientRectangle.Right)
                    {
                        if (leftSlider.X == 0 && rightSlider.Right == scrollingPanel.Width)
                        {
                            return;
                        }
                        leftSlider.X = point.X - mouseDownX - 1;
                        rightSlider.X = point.X + mouseDownY + 1;

                        dateChangedInternal = true;
                        value = GetTimeForXCoordinate(leftSlider.X);
                        if (value != DateTime.MinValue)
                            fromDatePicker.Value = value;

                        dateChangedInternal = true;
                        value = GetTimeForXCoordinate(rightSlider.Right);
                        if (value != DateTime.MinValue)
                            toDatePicker.Value = value;

                        scrollingPanel.Invalidate();
                        return;
                    }
                }

                // When the cursor goes past the left edge, the left handle is pinned at 0 and the
                // right handle is placed from the summed grab offsets, that is the band's width,
                // unless it already touches the right side.
                if (point.X + mouseDownY + rightSlider.Width < scrollingPanel.ClientRectangle.Right)
                {
                    leftSlider.X = 0;
                    if (rightSlider.Right != scrollingPanel.Width)
                    {
                        rightSlider.X = mouseDownX + mouseDownY - 1;

                        dateChangedInternal = true;
                        value = GetTimeForXCoordinate(leftSlider.X);
                        if (value != DateTime.MinValue)
                            fromDatePicker.Value = value;

                        dateChangedInternal = true;
                        value = GetTimeForXCoordinate(rightSlider.Right);
                        if (value != DateTime.MinValue)
                            toDatePicker.Value = value;

                        scrollingPanel.Invalidate();
                    }
                }
                else
                {
                    // When the cursor goes past the right edge, the right handle is pinned to the
                    // right side and the left handle is placed a band's width back; this is
                    // applied only when that position is 0 or more.
                    rightSlider.X = scrollingPanel.ClientRectangle.Right - rightSlider.Width;
                    int xCoord = rightSlider.X - mouseDownX - mouseDownY - leftSlider.Width;

                    if (xCoord > -1)
                    {
                        leftSlider.X = xCoord;

                        dateChangedInternal = true;
                        value = GetTimeForXCoordinate(leftSlider.X);
                        if (value != DateTime.MinValue)
                            fromDatePicker.Value = value;

                        dateChangedInternal = true;
                        value = GetTimeForXCoordinate(rightSlider.Right);
                        if (value != DateTime.MinValue)
                            toDatePicker.Value = value;

                        scrollingPanel.Invalidate();
                    }
                }
            }
        }


        private void scrollingPanel_MouseUp(object sender, MouseEventArgs e)
        {
            // Commits the dragged handles' times into startScrollDateTime and endScrollDateTime.
            // These picker writes don't set dateChangedInternal, so a changed value is handled
            // like a user edit.
            if (moveStart)
            {
                startScrollDateTime = GetTimeForXCoordinate(leftSlider.X);
                SetScrollingSpace();
                if (startScrollDateTime != DateTime.MinValue)
                    fromDatePicker.Value = startScrollDateTime;

                moveStart = false;
                scrollingPanel.Invalidate();
            }
            else if (moveEnd)
            {
                endScrollDateTime = GetTimeForXCoordinate(rightSlider.Right);
                SetScrollingSpace();
                if (endScrollDateTime != DateTime.MinValue)
                    toDatePicker.Value = endScrollDateTime;

                moveEnd = false;
                scrollingPanel.Invalidate();
            }
            else if (scrollBarMoving)
            {
                endScrollDateTime = GetTimeForXCoordinate(rightSlider.Right);
                startScrollDateTime = GetTimeForXCoordinate(leftSlider.X);
                if (startScrollDateTime != DateTime.MinValue)
                    fromDatePicker.Value = startScrollDateTime;
                if (endScrollDateTime != DateTime.MinValue)
                    toDatePicker.Value = endScrollDateTime;

                scrollBarMoving = false;
                scrollingPanel.Invalidate();

            }

            // Clearing the offsets leaves no grab position behind for the next press.
            mouseDownX = 0;
            mouseDownY = 0;
        }


        //Вызывается при перерисовке области прокручивания
        private void scrollingPanel_DrawScrollPanel(object sender, PaintEventArgs e)
        {            
            //Рисует слои таймлиниии
            int LineDistance = (scrollingPanel.Width/arrowHeight + 1);
            // Tick spacing is width / arrowHeight + 1, which is 14 for 279 px, giving 20 lines at
            // 0, 14 … 266. Even-indexed lines are inset 7 px from top and bottom and odd ones 11
            // px, so lines alternate long and short.
            for (int i = 0; i < arrowHeight; i++)
            {
                if (i%2 == 0)
                {
                    e.Graphics.DrawLine(new Pen(Color.FromArgb(40, 40, 40)),
                        new Point(i * LineDistance, 7), new Point(i * LineDistance, scrollingPanel.Height - 7));
                }
                else
                {
                    e.Graphics.DrawLine(new Pen(Color.FromArgb(40, 40, 40)),
                        new Point(i * LineDistance, 11), new Point(i * LineDistance, scrollingPanel.Height - 11));
                }               
            }


            // A disabled control shows only the tick lines; otherwise the band is rebuilt from the
            // handles on every paint before it is drawn.
            if (this.Enabled)
            {
                //Рисение активной области
                SetScrollingSpace();

                // A band 1 px wide or narrower, as when the handles touch, is not drawn; a wider
                // band gets an outline in the theme content colour and a fill of that colour at
                // alpha 90.
                if (scrollBar.Width > 1)
                {
                    global::App.Runtime.ThemedMenuRenderer.DrawRoundedRectangle(e.Graphics, new Pen(contentColor), scrollBar.X - 1, 1, scrollBar.Width + 1, scrollBar.Height + 1, 2);

                    e.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(90, contentColor.R, contentColor.G, contentColor.B)), scrollBar);
                }

                // Рисует левый ползунок
                e.Graphics.DrawImage(scrollImage, leftSlider);

                e.Graphics.DrawImage(scrollImage, rightSlider);
            }
        }


        //вызывается при изменении значения в DateTimePicker
        private void ToDatePickerValueChanged(object sender, EventArgs e)
        {
            // Only user edits reach the resync; code-driven writes just clear the flag. An end
            // before the start is moved to five hours after the start, which raises this event
            // again and runs the same resync.
            if (!dateChangedInternal)
            {
                if (toDatePicker.Value < fromDatePicker.Value)
                {
                    toDatePicker.Value = fromDatePicker.Value.AddHours(5);
                }
                endScrollDateTime = toDatePicker.Value;
                // The right handle's right edge lands on the end time, as in SelectedEnd.
                rightSlider.X = GetXCoordinateForTime(endScrollDateTime) - rightSlider.Width;
                SetScrollingSpace();
                scrollingPanel.Invalidate();
            }
            dateChangedInternal = false;
        }


        //вызывается при изменении значения в DateTimePicker
        private void FromDatePickerValueChanged(object sender, EventArgs e)
        {
            if (!dateChangedInternal)
            {
                // A start after the end is pulled back to five hours before the end; the handle is
                // then placed at the start's X, clamped at 0.
                if (fromDatePicker.Value > toDatePicker.Value)
                {
                    fromDatePicker.Value = toDatePicker.Value.AddHours(-5);
                }
                startScrollDateTime = fromDatePicker.Value;
                int xCoordinate = GetXCoordinateForTime(startScrollDateTime);
                leftSlider.X = xCoordinate > 0 ? xCoordinate : 0;

                SetScrollingSpace();
                scrollingPanel.Invalidate();
            }
            dateChangedInternal = false;
        }


        public void ThemeChanged()
        {
            // The window background follows the theme, the strip uses a fixed dark grey, and
            // contentColor sets the band colour on the next paint.
            styleSet = AppContext2.Current2().GetStyle().GetStyleSet();

            this.BackColor = AppContext2.Current2().ThemeColors.Colors.Window_BackgroundColor;
            scrollingPanel.BackColor = System.Drawing.Color.FromArgb(54, 54, 54);

            contentColor = AppContext2.Current2().ThemeColors.Colors.ContentColor;
        }


        private void TimeIntervalSelector_SizeChanged(object sender, EventArgs e)
        {
            // Keeps the to picker right-aligned and its label 22 px to its left.
            if (toDatePicker != null)
            {
                toDatePicker.Bounds = new Rectangle(this.Right - 140, toLabel.Location.Y - 2, 140, 25);

                toLabel.Location = new Point(toDatePicker.Location.X - 22, toLabel.Location.Y);
            }

            // The strip is anchored on all sides, so its width follows the control. period is
            // recomputed from the new width and both handles are re-placed from the stored times,
            // keeping the selection fixed in time rather than in pixels.
            period = timeInterval.Ticks / scrollingPanel.Width;            
            leftSlider.X = GetXCoordinateForTime(startScrollDateTime);
            rightSlider.X = GetXCoordinateForTime(endScrollDateTime) - rightSlider.Width;

            scrollingPanel.Invalidate();
        }


        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);

            // Pickers are hidden while the control is disabled; the Paint handler likewise skips
            // the band and handles.
            fromDatePicker.Visible = toDatePicker.Visible = this.Enabled;           
        }


        private void SetScrollingSpace()
        {
            // The band starts one pixel inside the left handle and ends one pixel past the right
            // handle's X, inset 2 px top and bottom. Example: a left handle spanning 0–6 and a
            // right handle at 273 give X 5 and width 269.
            scrollBar.X = leftSlider.Right - 1;
            scrollBar.Y = 2;
            scrollBar.Width = rightSlider.X - leftSlider.Right + 2;
            scrollBar.Height = scrollingPanel.Height - 4;
        }


        //вычисляет координату Х манипулятора
        private int GetXCoordinateForTime(DateTime time)
        {
            // Pixels are (time minus range start) divided by ticks per pixel, truncated, so with
            // period 3,096,774,193 a time 12 hours after the start maps to 139. A zero span
            // returns 0, and times before the start give negative values, which SelectedStart and
            // the from-picker handler clamp to 0.
            if (TimeInterval.Ticks != 0)
            {
                return (int)((time.Ticks - maxDataStartTime.Ticks) / period);
            }
            else
                return 0;
        }


        //вычисляет время манипулятора по его координате Х
        private DateTime GetTimeForXCoordinate(int location)
        {
            // This is the inverse mapping: range start plus location × period ticks.
            // DateTime.MinValue means no value (zero span, negative location or negative period),
            // and every caller checks for it before writing a picker. Example: 139 × 3,096,774,193
            // comes to about 11 h 57 min after the start, so a round trip can lose up to one
            // pixel's worth of time.
            if (TimeInterval.Ticks != 0 && location > -1 && period > -1)
            {
                DateTime startTime = RangeStart;
                return startTime.AddTicks(new DateTime(location * period).Ticks);
            }
            return DateTime.MinValue;
        }


        private void SetDrawingSpace()
        {
            // Handles are 6 px shorter than the strip and start at Y 3 (set in Arrange), leaving 3
            // px above and below.
            leftSlider.Height = rightSlider.Height = scrollingPanel.Height - 6;
        }


        private void Arrange()
        {
            // Puts the handles at the two ends of the strip, selecting the full width, and
            // rebuilds the band between them.
            leftSlider.Location = new Point(0, 3);
            rightSlider.Location = new Point(scrollingPanel.Width - rightSlider.Width, 3);
            SetScrollingSpace();
        }


        protected override void Dispose(bool disposing)
        {
            // Disposes the tooltip when one exists; the base class disposes the child controls.
            if (disposing && toolTip != null)
            {
                toolTip.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Designer layout: a 280×54 control with a 279×28 strip at (1,1) anchored on all sides and
        /// the two labels below it at Y 34. The constructor replaces the label texts set here with
        /// localized strings.
        /// </summary>
        private void InitializeComponent()
        {
            this.scrollingPanel = new App.Trading.Ui.BufferedPanel();
            this.fromLabel = new AdvancedLabel();
            this.toLabel = new AdvancedLabel();
            this.SuspendLayout();
            // 
            // scrollingPanel
            // 
            this.scrollingPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.scrollingPanel.Location = new Point(1, 1);
            this.scrollingPanel.Name = "DrawingPanel";
            this.scrollingPanel.Size = new Size(279, 28);
            this.scrollingPanel.TabIndex = 0;
            // 
            // fromLabel
            // 
            this.fromLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.fromLabel.AntiAlias = false;
            this.fromLabel.Location = new Point(2, 34);
            this.fromLabel.Name = "fromLabel";
            this.fromLabel.Size = new Size(35, 15);
            this.fromLabel.TabIndex = 1;
            this.fromLabel.Text = "From:";
            // 
            // toLabel
            // 
            this.toLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.toLabel.AntiAlias = false;
            this.toLabel.Location = new Point(178, 34);
            this.toLabel.Name = "toLabel";
            this.toLabel.Size = new Size(21, 15);
            this.toLabel.TabIndex = 1;
            this.toLabel.Text = "To:";
            // 
            // TimeIntervalSelector
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.toLabel);
            this.Controls.Add(this.fromLabel);
            this.Controls.Add(this.scrollingPanel);
            this.Name = "TimeIntervalSelector";
            this.Size = new Size(280, 54);
            this.ResumeLayout(false);
        }
    }
}
