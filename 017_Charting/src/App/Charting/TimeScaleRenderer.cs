/*
 * Draws the time axis strip under a chart and lets the user drag on it to scroll. Draw walks the
 * series' bars from the plot's right edge leftward and picks a label step from the step table. It
 * decides which bars get a label and files each label into one of five lists by period level. It
 * then paints the lists from the highest level down, and a pixel occupancy map lets coarser labels
 * claim space before finer ones. Mouse down inside the strip sets a drag state that
 * ProcessMouseMove turns into move actions sent through drw, and ProcessMouseUp clears it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using a;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;
using cm = com.TalnoNor.Trading.cm;

namespace App.Charting
{
    /// <summary>
    /// Keeps the drag state in drx and the last drag anchor point in drs between mouse events.
    /// </summary>
    public class TimeScaleRenderer : ChartItemBase
    {
        /// <summary>
        /// Конструктор
        /// </summary>        
        public TimeScaleRenderer(ChartActionProcessor chartActionProcessor, ChartSettings settings) : base(settings)
        {
            Height = 20;
            // Candidate label steps in ascending order. Draw compares them with minutes since
            // midnight and divides them by the series type r, so they share r's unit. The order
            // matters because the first wide enough step wins.
            typePeriodIntrScale = new int[]
            {
                1,
                5,
                15,
                30,
                60,
                240,
                1440,
                2880,
                4320,
                5760,
                7200,
                14400,
                43200,
                86400,
                129600,
                432000
            };
            // The settings are kept in drr as well as passed to the base class, and Draw, the
            // mouse handlers and the menu all read their pens, fonts and flags from drr.
            drr = settings;
            drw = chartActionProcessor;
        }

        /// <summary>
        /// Визуализация
        /// </summary>
        public override void Draw(Graphics gr, DockContainer window, LayoutBase windowsContainer, object advParams = null)
        {
            if (!Visible)
            {
                return;
            }
            // The strip is as wide as window.fhs minus window.fhg. A zero or negative width skips
            // drawing entirely and also avoids allocating an empty pixel map below.
            Rectangle_.Width = window.fhs.Width - window.fhg;
            if (Rectangle_.Width <= 0)
            {
                return;
            }

            gr.FillRectangle(drr.dcb, new Rectangle(Rectangle_.X, Rectangle_.Y, Rectangle_.Width, Rectangle_.Height));
            gr.DrawLine(drr.dbz, Rectangle_.X, Rectangle_.Y, Rectangle_.Right, Rectangle_.Y);

            var series = Series as CashItemSeries;
            if (series == null)
            {
                return;
            }

            // Clipping starts here and is reset at the end. Every early return sits above this
            // line, so the clip never leaks to later drawing.
            gr.SetClip(new Rectangle(window.fih.gak.Location, new Size(window.hyj.Width, window.fih.gak.Height)));
            StringFormat stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.LineAlignment = StringAlignment.Near;
            var periodsArray2 = series.ebv;
            // One label list per level: 0 for plain bars, 1 Day, 2 Week, 3 Month, 4 Quarter,
            // following the switch below.
            List<TimeLabel>[] periodsForDrawing = new List<TimeLabel>[5];
            for (int i = 0; i < periodsForDrawing.Length; i++)
            {
                periodsForDrawing[i] = new List<TimeLabel>();
            }
            // One flag per pixel of the strip. TryReserveLabelSpace marks the pixels a drawn label
            // covers so that later labels cannot overlap it.
            bool[] pixelMap = new bool[Rectangle_.Width];            
            int textPadding = 6;
            int scaleSpan = 14;
            int space = 50;            
            int MyIntrScale = -1;
            var r = series.huw.Type;
            // Step 0 makes every bar use spacing-based labelling instead of a time grid.
            if (series.huw.omw.drl.ChartDataType != ChartDataType.IntradayData || !cm.eas(r))
            {
                MyIntrScale = 0; //!important
            }
            else
            {
                // Takes the first step whose pixel width, step / r * window.fhk, reaches space.
                // Example: r = 5 and fhk = 8 give 1.6, 8, 24 and 48 for the first four steps, then
                // 96 for 60, so the step is 60.
                for (int k = 0; k < typePeriodIntrScale.Length; k++)
                {
                    if (((double)typePeriodIntrScale[k] / (double) r) * window.fhk >= space)
                    {
                        MyIntrScale = typePeriodIntrScale[k];
                        break;
                    }
                }
                if (MyIntrScale == -1)
                {
                    MyIntrScale = typePeriodIntrScale[typePeriodIntrScale.Length - 1];
                }
                // The step can never be finer than one bar. Because of this, the divisions by
                // MyIntrScale / 43200 and MyIntrScale / 1440 below are never by zero.
                if (MyIntrScale < r)
                {
                    MyIntrScale = r;
                }
            }
            // The loop steps left by fhk truncated to an int. Each bar's x is taken half a step
            // left of the running right edge ax.
            var dx = (int)window.fhk;
            var ax = window.hyj.Right;
            var lastIndex = 0;
            // Bars are visited from the newest on the right to the oldest.
            for (int i = periodsArray2.Count - 1; i >= 0; i--)
            {
                var periodBar = periodsArray2[i];
                var barStartTime = periodsArray2[i].eev;
                var periodEndData = periodsArray2[i].eew;
                var x = (int)Math.Floor(ax - window.fhk / 2);
                bool flag = false;

                if (MyIntrScale == 0)
                {
                    // With no time grid, a bar is labelled when it has a period type or when it
                    // lies more than space pixels from the last labelled x. lastIndex starts at 0,
                    // so the first bar is labelled when its x exceeds 50.
                    if (periodBar.efg != 0 || Math.Abs(x - lastIndex) > space)
                    {
                        flag = true;
                        lastIndex = x;
                    }

                }
                else if (MyIntrScale == r)
                {
                    flag = true;
                }
                else if (MyIntrScale < 1440)
                {
                    // Intraday grid: label when minutes since midnight divide evenly by the step.
                    // Example: with step 60, a 10:30 bar gives 630 % 60 = 30 and is skipped unless
                    // it has a period type.
                    flag = ((barStartTime.Hour * 60 + barStartTime.Minute) % MyIntrScale == 0);
                    if (!flag && periodBar.efg != 0)
                    {
                        flag = true;
                    }
                }
                else if (MyIntrScale == 1440)
                {
                    // At a one-day step, only bars that carry a period type are labelled.
                    flag = (int)periodBar.efg != 0;
                }
                else if ((periodBar.efg != 0) && periodBar.efg != BarPeriodType.Day)
                {
                    // Above one day, any bar whose type is set and is not Day is always labelled.
                    flag = true;
                }
                else if (r >= 43200) //month
                {
                    // Example: r = 43200 and step 129600 give a divisor of 3, so bars ending in
                    // months 3, 6, 9 and 12 are labelled.
                    flag = (periodEndData.Month % (MyIntrScale / 43200)) == 0;
                }
                else if (r >= 1440) //day
                {
                    flag = (periodEndData.Day % (MyIntrScale / 1440)) == 0;
                }
                else //minute
                {
                    // Intraday series with a multi-day step: only Day-type bars whose end day
                    // divides by the step in days. Here the step is at least 2880, so the divisor
                    // is at least 2.
                    flag = ((periodEndData.Day % (MyIntrScale / 1440)) == 0 && periodBar.efg == BarPeriodType.Day);
                }
                // From a one-day step upward, every bar without a period type is treated as a day
                // bar. Only a local copy is changed, so the bar object keeps its own type.
                var barType = periodBar.efg;
                if (MyIntrScale >= 1440 && barType == 0)
                {
                    barType = BarPeriodType.Day;
                }
                if (flag)
                {
                    string timeString = string.Empty;
                    var arg = drr.dce;
                    var labelList = periodsForDrawing[0];
                    // The displayed level may be lowered when the separator flag for that level is
                    // off. The chosen level then picks the text format, the font and the target
                    // list.
                    var changeType = this.GetVisibleChangeType(barType);
                    switch (changeType)
                    {
                        case BarPeriodType.Bar:
                            // For Bar labels the format depends on r: seconds for negative r or
                            // multiples of 10093, milliseconds for 0 or 2011, a date from one day
                            // up, otherwise a short time.
                            if (r < 0 || (r > 0 && r % 10093 == 0))
                            {
                                timeString = barStartTime.ToString("HH:mm:ss");
                            }
                            else if (r == 0 || r == 2011)
                            {
                                timeString = barStartTime.ToString("HH:mm:ss:fff");
                            }
                            else
                            {
                                if (r >= 1440)
                                {
                                    timeString = periodEndData.ToShortDateString();
                                }
                                else
                                {
                                    timeString = barStartTime.ToShortTimeString();
                                }
                            }
                            labelList = periodsForDrawing[0];
                            break;
                        case BarPeriodType.Day:
                            timeString = periodEndData.ToShortDateString();
                            arg = drr.dtc;
                            labelList = periodsForDrawing[1];
                            break;
                        case BarPeriodType.Week:
                            timeString = periodEndData.ToShortDateString();
                            arg = drr.dtc;
                            labelList = periodsForDrawing[2];
                            break;
                        case BarPeriodType.Month:
                            timeString = periodEndData.ToString("MMMM");
                            arg = drr.dtc;
                            labelList = periodsForDrawing[3];
                            break;
                        case BarPeriodType.Quarter:
                            timeString = periodEndData.ToString("yyyy");
                            arg = drr.dtc;
                            labelList = periodsForDrawing[4];
                            break;
                    }
                    // A non-empty custom format in drr.dte replaces every format above and is
                    // always applied to the bar's start time.
                    if (!string.IsNullOrEmpty(drr.dte))
                    {
                        timeString = barStartTime.ToString(drr.dte);
                    }
                    // The label width is measured in the font chosen for its level, plus 6 pixels
                    // of padding.
                    var labelWidth = (int)Math.Round(gr.MeasureString(timeString, arg).Width) + textPadding;

                    // Bar labels are centred on x, so their extent ends at half the width. Other
                    // levels are drawn shifted right of x and get a separator box of width
                    // scaleSpan, so their extent runs a full width plus scaleSpan past x.
                    int y = (int)changeType == 0 ? (x + labelWidth / 2) : (x + labelWidth + scaleSpan);
                    labelList.Add(new TimeLabel(changeType, x - labelWidth / 2, y, timeString, x));
                }
                ax -= dx;
            }
            // 100 is a sentinel meaning no level is emphasised. The scan keeps the highest
            // non-empty level. Example: with Day and Month labels present, level 3 is drawn in
            // drr.dtc and the others in drr.dce.
            var largestHeightSeries = 100;
            var numberOfNonEmptySeries = 0;
            for (int i = periodsForDrawing.Length - 1; i >= 0; i--)
            {
                if (periodsForDrawing[i].Count > 0)
                {
                    if (largestHeightSeries == 100)
                    {
                        largestHeightSeries = i;

                    }
                    numberOfNonEmptySeries++;
                }
            }
            // Emphasis only applies when at least two levels have labels. A lone level keeps the
            // normal font.
            if (numberOfNonEmptySeries < 2)
            {
                largestHeightSeries = 100;
            }
            
            // Highest levels are drawn first, so they reserve pixels before finer labels compete
            // for them.
            for (int j = periodsForDrawing.Length - 1; j >= 0; --j)
            {
                List<TimeLabel> labels = periodsForDrawing[j];
                for (int k = 0; k < labels.Count; ++k)
                {
                    // The 3-pixel tick and the optional grid line are drawn for every label, even
                    // one whose text is later skipped for lack of room.
                    gr.DrawLine(drr.dbz, labels[k].dsf, Rectangle_.Y, labels[k].dsf, Rectangle_.Y + 3);
                    if (drr.dbx) //vertical line
                    {
                        for (int i = 0; i < windowsContainer.gam.Count; i++)
                        {
                            gr.DrawLine(drr.dbv, labels[k].dsf, windowsContainer.gam[i].hyj.Y, labels[k].dsf, windowsContainer.gam[i].hyj.Bottom);
                        }
                    }
                    if (TryReserveLabelSpace(labels[k], pixelMap))
                    {
                        if (labels[k].dsb == BarPeriodType.Bar)
                        {
                            gr.DrawString(labels[k].dse, (j == largestHeightSeries) ? drr.dtc : drr.dce, this.drr.dcd, labels[k].dsf, Rectangle_.Y + 4, stringFormat);
                        }
                        else
                        {
                            // Non-bar text is centred half its dtc width plus 9 pixels right of x,
                            // which keeps it clear of the separator box drawn at x.
                            gr.DrawString(labels[k].dse, (j == largestHeightSeries) ? drr.dtc : drr.dce, this.drr.dcd, labels[k].dsf + gr.MeasureString(labels[k].dse, this.drr.dtc).Width / 2 + 9, Rectangle_.Y + 4, stringFormat);
                        }

                        Pen separatorPen = null;
                        Pen boxPen = null;
                        Color dateSeparateColor = Color.Empty;
                        string separatorLetter = null;
                        switch (labels[k].dsb)
                        {
                            case BarPeriodType.Day:
                                // Day separators appear only when r is at most 240 or a multiple
                                // of 2011, and only when drr.dsn is set.
                                if (r <= 240 || r % 2011 == 0)
                                {
                                    if (drr.dsn)
                                    {
                                        separatorPen = drr.dst;
                                        boxPen = drr.dsx;
                                        dateSeparateColor = FormThemeManager.GetTheme().Colors.Chart_DaySeparateColor;
                                        separatorLetter = "D";
                                    }
                                }
                                break;
                            case BarPeriodType.Week:
                                if (drr.dsm)
                                {
                                    separatorPen = drr.dsu;
                                    boxPen = drr.dsy;
                                    dateSeparateColor = FormThemeManager.GetTheme().Colors.Chart_WeekSeparateColor;
                                    separatorLetter = "W";
                                }
                                break;
                            case BarPeriodType.Month:
                                if (drr.dsk)
                                {
                                    separatorPen = drr.dsv;
                                    boxPen = drr.dsz;
                                    dateSeparateColor = FormThemeManager.GetTheme().Colors.Chart_MonthSeparateColor;
                                    separatorLetter = "M";
                                }
                                break;
                            case BarPeriodType.Quarter:
                                if (drr.dsl)
                                {
                                    separatorPen = drr.dsw;
                                    boxPen = drr.dta;
                                    dateSeparateColor = FormThemeManager.GetTheme().Colors.Chart_YearSeparateColor;
                                    separatorLetter = "Y";
                                }
                                break;
                        }
                        // Separator lines and letter boxes appear only for labels whose text was
                        // placed. The line crosses each pane in windowsContainer.gam from the top
                        // to the bottom of its hyj.
                        if (separatorPen != null)
                        {
                            for (int i = 0; i < windowsContainer.gam.Count; i++)
                            {
                                gr.DrawLine(separatorPen, labels[k].dsf, windowsContainer.gam[i].hyj.Y, labels[k].dsf, windowsContainer.gam[i].hyj.Bottom);
                            }

                            // The letter box is scaleSpan pixels wide, centred on x, and inset one
                            // pixel top and bottom within the strip.
                            Rectangle dtb = new Rectangle(labels[k].dsf - scaleSpan / 2, Rectangle_.Y + 1, scaleSpan, Rectangle_.Height - 2);

                            ugg.ArrowBoxInverse(gr, dtb, 4, string.Empty, dateSeparateColor, dateSeparateColor, this.drr.dtb, boxPen, false, null, null);
                            using (var separatorBrush = new SolidBrush(this.drr.dtb))
                            using (var separatorFormat = new StringFormat
                            {
                                Alignment = StringAlignment.Center,
                                LineAlignment = StringAlignment.Center
                            })
                            {
                                gr.DrawString(separatorLetter, this.drr.dce, separatorBrush, dtb, separatorFormat);
                            }
                        }
                    }
                }
            }
            stringFormat.Dispose();
            gr.ResetClip();
        }

        /// <summary>
        /// Returns false when the extent starts past the map or touches a taken pixel. Otherwise it
        /// marks pixels dsc up to dsd - 1 and returns true.
        /// </summary>
        private static bool TryReserveLabelSpace(TimeLabel item, bool[] pixelMap)
        {
            if (item.dsc > pixelMap.Length - 1)
            {
                return false;
            }
            // Ends are clamped into the map. An extent lying wholly left of it becomes 0..0,
            // passes if pixel 0 is free, and marks nothing.
            if (item.dsc < 0)
            {
                item.dsc = 0;
            }
            if (item.dsd < 0)
            {
                item.dsd = 0;
            }
            if (item.dsd > pixelMap.Length - 1)
            {
                item.dsd = pixelMap.Length - 1;
            }
            // The ends are tested here, so the loop below only checks the inner pixels.
            if (pixelMap[item.dsc] || pixelMap[item.dsd])
            {
                return false;
            }
            for (int num3 = item.dsc + 1; num3 < item.dsd - 1; num3++)
            {
                if (pixelMap[num3])
                {
                    return false;
                }
            }
            for (int k = item.dsc; k < item.dsd; k++)
            {
                pixelMap[k] = true;
            }
            return true;
        }

        /// <summary>
        /// Lowers a level whose separator flag is off: Week (drr.dsm) and Month (drr.dsk) fall to
        /// Day. Quarter (drr.dsl) falls to Month and is checked again, so with both flags off it
        /// ends as Day.
        /// </summary>
        private BarPeriodType GetVisibleChangeType(BarPeriodType changeType)
        {
            BarPeriodType result = changeType;
            switch (changeType)
            {
                case BarPeriodType.Week:
                    if (!drr.dsm)
                    {
                        result = BarPeriodType.Day;
                    }
                    break;
                case BarPeriodType.Month:
                    if (!drr.dsk)
                    {
                        result = BarPeriodType.Day;
                    }
                    break;
                case BarPeriodType.Quarter:
                    if (!drr.dsl)
                    {
                        result = BarPeriodType.Month;
                        result = this.GetVisibleChangeType(result);
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Минимально возможная высота панели
        /// </summary>
        public int GetRowHeight()
        {
            // Uses the larger of the two font heights plus 4. Example: heights 13 and 15 give 19.
            // If reading either font throws, the current height is returned instead.
            try
            {
                var f1 = drr.dce.Height;
                var f2 = drr.dtc.Height;
                if (f1 < f2)
                {
                    f1 = f2;
                }
                return f1 + 4;
            }
            catch (Exception)
            {
                return Rectangle_.Height;
            }

        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
        }

        /// <summary>
        /// Обработка события клавиши мыши вниз
        /// </summary>
        public override bool ProcessMouseDown(ChartMouseArgs e)
        {
            if (!Visible || e.Button != MouseButtons.Left)
                return false;

            // The drag state is cleared on every left press and set only when the press lands
            // inside the strip.
            drx = DragState.None;

            if (Rectangle_.Contains(e.Location))
            {
                drx = DragState.Move;
                drs = e.Location;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Обработка события движения мышкой
        /// </summary>
        public override bool ProcessMouseMove(ChartMouseArgs e)
        {
            if (!Visible)
                return false;

            if (drx == DragState.Move)
            {
                int xx = drs.X;
                int xx1 = e.Location.X - xx;
                // A move action is sent once the pointer is more than 15 pixels from the anchor,
                // and the anchor then jumps to the pointer. Example: anchor 100 and pointer 120
                // give one move-right step, and the anchor becomes 120.
                if (Math.Abs(xx1) > 15)
                {
                    if (xx1 > 0)
                        drw.ProcessAdvancedChartAction(ChartActionFactory.ezb(ChartActionType.ActionWithCharting,
                            new DragAction(DragDirection.ChartAction_MoveRightBySmallerInterval, e.Location), true), false);
                    else
                        drw.ProcessAdvancedChartAction(ChartActionFactory.ezb(ChartActionType.ActionWithCharting,
                            new DragAction(DragDirection.ChartAction_MoveLeftBySmallerInterval, e.Location), true), false);
                    drs = e.Location;
                }
                // While dragging, the event is flagged through e.fas and claimed even when no step
                // was sent.
                e.fas = true;
                return true;
            }
            return base.ProcessMouseMove(e);
        }

        /// <summary>
        /// Обработка события поднятия клавиши мыши
        /// </summary>
        public override bool ProcessMouseUp(ChartMouseArgs e)
        {
            // Ending a drag always returns false, so the release is never claimed by this strip.
            drx = DragState.None;
            base.ProcessMouseUp(e);
            return false;
        }

        /// <summary>
        /// Получение курсора
        /// </summary>
        internal override Cursor GetCursor(ChartMouseArgs e)
        {

            // The resize cursor shows only during a drag and only strictly inside the strip.
            // Otherwise null leaves the choice to others.
            if (drx == DragState.Move)
                if (e.Location.X > Rectangle_.Left && e.Location.X < Rectangle_.Right)
                    if (e.Location.Y > Rectangle_.Top && e.Location.Y < Rectangle_.Bottom)
                        return Cursors.SizeWE;
            return null;
        }

        /// <summary>
        /// Контекстное меню
        /// </summary>
        public override ContextMenuStrip GetContextMenu(MouseEventArgs e, IChart chart)
        {
			// The base menu is used when the strip is hidden, the click falls outside it, or
			// drr.dtd is off.
			if (Visible == false || 
				Rectangle_.Contains(e.Location) == false ||
                drr.dtd == false)
                return base.GetContextMenu(e, chart);

            List<ChartMenuNode> list = new List<ChartMenuNode>();

            // The step node holds one child for each of Day, Week, Month and Quarter.
            ChartMenuNode item1 = new ChartMenuNode(ChartActionFactory.ezb(ChartActionType.TimeScaleStep, null, true));

            item1.apo.Add(new ChartMenuNode(ChartActionFactory.ezb(ChartActionType.TimeScaleStep, BarPeriodType.Day, true)));
            item1.apo.Add(new ChartMenuNode(ChartActionFactory.ezb(ChartActionType.TimeScaleStep, BarPeriodType.Week, true)));
            item1.apo.Add(new ChartMenuNode(ChartActionFactory.ezb(ChartActionType.TimeScaleStep, BarPeriodType.Month, true)));
            item1.apo.Add(new ChartMenuNode(ChartActionFactory.ezb(ChartActionType.TimeScaleStep, BarPeriodType.Quarter, true)));

            list.Add(item1);
            list.Add(new ChartMenuNode(ChartActionFactory.ezb(ChartActionType.TimeScaleSeparatorsSettings, null, true)));

            // The auto-hide entry is added only when Utils.drg is false.
            if (!Utils.drg) list.Add(new ChartMenuNode(ChartActionFactory.ezb(ChartActionType.TimeScaleAutoHide, null, true)));

            ContextMenuStrip strip = new ContextMenuStrip();
            ChartMenuBuilder.etw(strip, list, (AdvancedChartControl)chart);

            return strip;
        }
    }
}
