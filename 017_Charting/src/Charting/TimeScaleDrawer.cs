/*
 * Draws the chart's horizontal time axis: labels, ticks, optional grid lines and
 * day/week/month/year separator markers. It also lets a left-button drag on the axis scroll the
 * chart, and builds the axis context menu. Draw picks a tick interval from the bar spacing, then
 * walks the bars from last to first, sorting labels into five lists by period level. It then draws
 * the lists from the highest level down, using a per-pixel occupancy map so a lower-level label is
 * only drawn where it does not overlap one already placed. Mouse down, move and up share the drag
 * state and anchor point fields, so they must arrive in that order.
 */
namespace Charting {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using MenuAction = global::Charting.ChartActionType;
    using ContextMenuFactory = global::Charting.ChartAction;

    public class TimeScaleDrawer : SettingsIndicator {
        /// <summary>
        /// The candidate tick intervals are in the same unit as the series Period and are tried in
        /// ascending order by Draw.
        /// </summary>
        public TimeScaleDrawer(ChartActionProcessor chartActionProcessor, TimeScaleSeparators settings) : base(settings) {
            this.dsa = 0x14;
            this.dsb = new int[] { 1, 5, 15, 30, 60, 240, 1440, 2880, 4320, 5760, 7200, 14400, 43200, 86400, 129600, 432000 };
            this.drx = settings;
            this.dsc = chartActionProcessor;
        }

        /// <summary>
        /// Nothing is drawn when the indicator is hidden or the window has no width; the background
        /// and top border are drawn even when the series is not a ChartSeries2.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null) {
            if (!base.Visible) {
                return;
            }
            // The scale always takes the window's current client width, so the pixel map and clip
            // below match what is visible.
            this.ScaleRegion.Width = window.ClientRectangle.Width;
            if (this.ScaleRegion.Width <= 0) {
                return;
            }

            gr.FillRectangle(this.drx.dch, new Rectangle(this.ScaleRegion.X, this.ScaleRegion.Y, this.ScaleRegion.Width, this.ScaleRegion.Height));
            gr.DrawLine(this.drx.dcf, this.ScaleRegion.X, this.ScaleRegion.Y, this.ScaleRegion.Right, this.ScaleRegion.Y);

            ChartSeries2 series = this.Series as ChartSeries2;
            if (series == null) {
                return;
            }
            // Clips to the scale strip so labels near the edges cannot spill into the chart
            // windows while text is drawn.
            gr.SetClip(new Rectangle(this.ScaleRegion.Location, new Size(window.ClientRectangle.Width, this.ScaleRegion.Height)));
            StringFormat format = new StringFormat {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Near
            };
            List<BarInfo> bars = series.Bars;
            // One list per level: index 0 intraday, 1 day, 2 week, 3 month, 4 year, as filled by
            // the switch below.
            List<LabelItem>[] lists = new List<LabelItem>[5];
            for (int index = 0; index < lists.Length; index++) {
                lists[index] = new List<LabelItem>();
            }
            // Occupancy map, one entry per scale pixel; it is fresh on each Draw and is filled by
            // TryReservePixels.
            bool[] pixelMap = new bool[this.ScaleRegion.Width];
            int labelPadding = 6;
            int markerWidth = 14;
            int minLabelSpacing = 80;
            int tickInterval = -1;
            // Without a CashItem the series period is taken as 1.
            int interval = series.CashItem != null ? series.CashItem.Period : 1;
            // Range, tick, volume and other non-time bars are labelled by spacing, not by clock time.
            bool notTimeBased = interval <= 0 || series.CashItem?.TimeFrame == null || (series.CashItem.TimeFrame.ChartDataType != com.TalnoNor.Trading.cash.ChartDataType.Default && series.CashItem.TimeFrame.ChartDataType != com.TalnoNor.Trading.cash.ChartDataType.HeikinAshi);
            // Picks the first candidate whose on-screen width reaches minLabelSpacing: with period
            // 5 and bar spacing 6, candidates 1 to 60 give 1.2 to 72 pixels, and 240 gives 288, so
            // tickInterval becomes 240.
            for (int i = 0; i < this.dsb.Length; i++) {
                if (((this.dsb[i] / ((double) interval)) * window.BarSpacing) >= minLabelSpacing) {
                    tickInterval = this.dsb[i];
                    break;
                }
            }
            // If no candidate is wide enough, the largest one is used.
            if (tickInterval == -1) {
                tickInterval = this.dsb[this.dsb.Length - 1];
            }
            // The tick interval never drops below the series period, so every bar can at most
            // match one tick.
            if (tickInterval < interval) {
                tickInterval = interval;
            }
            int barWidth = (int) window.BarSpacing;
            double right = window.ClientRectangle.Right;
            int lastX = 0;
            BarInfo lastBar = null;
            // Walks from the last bar back to the first, so lastX and lastBar refer to the label
            // just placed to the right.
            for (int j = bars.Count - 1; j >= 0; j--) {
                bool addLabel = false;
                BarInfo bar = bars[j];
                DateTime startTime = bars[j].eev;
                DateTime endTime = bars[j].eew;
                bool isBoundary = bar.Separator != PeriodType.Intraday;
                // x is relative to the scale's left edge, matching the pixel map and the label
                // spans.
                int x = (int) Math.Floor(window.PointsConverter.BarIndexToPixel(bar.SourceIndex)) - this.ScaleRegion.X;
                if (Math.Abs(x - lastX) < minLabelSpacing) {
                    // A bar too close to the previous label still wins if it starts a higher
                    // period than that label, such as a month start next to a day label. The
                    // previous label is dropped from its list only if it is still the last entry
                    // at lastX.
                    if (isBoundary && ((lastBar != null) && (bar.Separator > lastBar.Separator))) {
                        int type = (int) this.NormalizePeriod(lastBar.Separator);
                        List<LabelItem> previousList = lists[type];
                        if ((previousList.Count > 0) && (previousList[previousList.Count - 1].dsl == lastX)) {
                            previousList.RemoveAt(previousList.Count - 1);
                        }
                        lastX = 0;
                        lastBar = null;
                        addLabel = true;
                    }
                } else if (isBoundary) {
                    addLabel = true;
                } else if ((tickInterval < 1440) && !notTimeBased) {
                    addLabel = ((startTime.Hour * 60) + startTime.Minute) % tickInterval == 0;
                } else if (tickInterval == interval) {
                    addLabel = true;
                } else {
                    addLabel = Math.Abs(x - lastX) >= minLabelSpacing;
                }
                if (addLabel) {
                    lastBar = bar;
                    lastX = x;
                    string text = string.Empty;
                    Font font = this.drx.dck;
                    List<LabelItem> targetList = lists[0];
                    PeriodType period = bar.Separator;
                    // Periods whose separator option is off are folded into a lower level, so the
                    // label lands in that level's list and uses its format.
                    period = this.NormalizePeriod(period);
                    // For periods of 1440 and up the label shows the bar's end time; shorter
                    // periods show its start time.
                    DateTime labelTime = (interval >= 1440) ? endTime : startTime;
                    switch (period) {
                        case PeriodType.Intraday:
                            // Negative periods use a seconds format and zero a milliseconds
                            // format. Periods of 1440 or more show a date, and the rest show a
                            // short time.
                            if ((interval < 0) || ((interval > 0) && ((interval % 10093) == 0))) {
                                text = string.Format("{0:HH:mm:ss}", startTime);
                            } else if ((interval == 0) || (interval == 2011)) {
                                text = startTime.ToString("HH:mm:ss:fff");
                            } else if (interval >= 1440) {
                                text = labelTime.ToShortDateString();
                            } else {
                                text = startTime.ToShortTimeString();
                            }
                            targetList = lists[0];
                            break;

                        case PeriodType.Day:
                            text = labelTime.ToShortDateString();
                            font = this.drx.dti;
                            targetList = lists[1];
                            break;

                        case PeriodType.Week:
                            text = labelTime.ToShortDateString();
                            font = this.drx.dti;
                            targetList = lists[2];
                            break;

                        case PeriodType.Month:
                            text = labelTime.ToString("MMMM");
                            font = this.drx.dti;
                            targetList = lists[3];
                            break;

                        case PeriodType.Year:
                            text = labelTime.ToString("yyyy");
                            font = this.drx.dti;
                            targetList = lists[4];
                            break;

                        default:
                            break;
                    }
                    // A non-empty custom format string replaces every text chosen above and is
                    // always applied to the bar's start time.
                    if (!string.IsNullOrEmpty(this.drx.dtk)) {
                        text = startTime.ToString(this.drx.dtk);
                    }
                    // Intraday labels are centred on x; others start at x - width/2 but reach past
                    // the marker to x + width + 14. With a measured width of 40 (46 with padding)
                    // at x = 200, an intraday span is 177..223 and a day span is 177..260.
                    int labelWidth = ((int) Math.Round((double) gr.MeasureString(text, font).Width)) + labelPadding;
                    int labelRight = period == PeriodType.Intraday ? (x + (labelWidth / 2)) : ((x + labelWidth) + markerWidth);
                    targetList.Add(new LabelItem(period, x - (labelWidth / 2), labelRight, text, x));
                }
                right -= barWidth;
            }
            // 100 means no level is bold; otherwise the highest non-empty level is drawn in the
            // bold font.
            int boldLevel = 100;
            int usedLevels = 0;
            for (int k = lists.Length - 1; k >= 0; k--) {
                if (lists[k].Count > 0) {
                    if (boldLevel == 100) {
                        boldLevel = k;
                    }
                    usedLevels++;
                }
            }
            // Bolding only makes sense when labels of at least two levels are shown together.
            if (usedLevels < 2) {
                boldLevel = 100;
            }
            // Highest levels draw first so year and month labels reserve their pixels before day
            // and intraday labels can.
            for (int level = lists.Length - 1; level >= 0; level--) {
                List<LabelItem> items = lists[level];
                for (int n = 0; n < items.Count; n++) {
                    // The 3-pixel tick and the optional grid lines are drawn for every label, even
                    // one whose text is dropped for lack of room.
                    gr.DrawLine(this.drx.dcf, items[n].dsl, this.ScaleRegion.Y, items[n].dsl, this.ScaleRegion.Y + 3);
                    if (this.drx.dcd) {
                        for (int w = 0; w < windowsContainer.Windows.Count; w++) {
                            gr.DrawLine(this.drx.dcb, items[n].dsl, windowsContainer.Windows[w].ClientRectangle.Y, items[n].dsl, windowsContainer.Windows[w].ClientRectangle.Bottom);
                        }
                    }
                    if (TryReservePixels(items[n], pixelMap)) {
                        if (items[n].dsh == PeriodType.Intraday) {
                            gr.DrawString(items[n].dsk, (level == boldLevel) ? this.drx.dti : this.drx.dck, this.drx.dcj, (float) items[n].dsl, (float) (this.ScaleRegion.Y + 4), format);
                        } else {
                            // Non-intraday text is shifted right of x by half its bold-font width
                            // plus 9, so it sits beside the separator marker instead of on top of
                            // it.
                            gr.DrawString(items[n].dsk, (level == boldLevel) ? this.drx.dti : this.drx.dck, this.drx.dcj, (items[n].dsl + (gr.MeasureString(items[n].dsk, this.drx.dti).Width / 2f)) + 9f, (float) (this.ScaleRegion.Y + 4), format);
                        }
                        Pen separatePen = null;
                        Pen tickPen = null;
                        Color color = Color.Empty;
                        string labelText = null;
                        switch (items[n].dsh) {
                            case PeriodType.Day:
                                // Day markers are skipped for periods above 240 unless the period
                                // passes this modulus check.
                                if ((interval > 240) && ((interval % 2011) != 0)) {
                                    break;
                                }
                                if (this.drx.dst) {
                                    separatePen = this.drx.dsz;
                                    tickPen = this.drx.dtd;
                                    color = ThemeManager.Instance.ActiveTheme.Colors.Chart_DaySeparateColor;
                                    labelText = "D";
                                }
                                break;

                            case PeriodType.Week:
                                if (this.drx.dss) {
                                    separatePen = this.drx.dta;
                                    tickPen = this.drx.dte;
                                    color = ThemeManager.Instance.ActiveTheme.Colors.Chart_WeekSeparateColor;
                                    labelText = "W";
                                }
                                break;

                            case PeriodType.Month:
                                if (this.drx.dsq) {
                                    separatePen = this.drx.dtb;
                                    tickPen = this.drx.dtf;
                                    color = ThemeManager.Instance.ActiveTheme.Colors.Chart_MonthSeparateColor;
                                    labelText = "M";
                                }
                                break;

                            case PeriodType.Year:
                                if (this.drx.dsr) {
                                    separatePen = this.drx.dtc;
                                    tickPen = this.drx.dtg;
                                    color = ThemeManager.Instance.ActiveTheme.Colors.Chart_YearSeparateColor;
                                    labelText = "Y";
                                }
                                break;

                            default:
                                break;
                        }
                        // A separator line runs through every chart window, and a 14-pixel-wide
                        // rounded marker with the level letter is drawn on the scale at x.
                        if (separatePen != null) {
                            for (int w = 0; w < windowsContainer.Windows.Count; w++) {
                                gr.DrawLine(separatePen, items[n].dsl, windowsContainer.Windows[w].ClientRectangle.Y, items[n].dsl, windowsContainer.Windows[w].ClientRectangle.Bottom);
                            }
                            Rectangle rect = new Rectangle(items[n].dsl - (markerWidth / 2), this.ScaleRegion.Y + 1, markerWidth, this.ScaleRegion.Height - 2);
                            AppHost.AppContext2.DrawRoundedRectangle(gr, rect, 4, "", color, color, this.drx.dth, tickPen, false, (StringFormat) null, (Font) null, false, false);
                            using (SolidBrush labelBrush = new SolidBrush(this.drx.dth)) {
                                gr.DrawString(labelText, this.drx.dck, labelBrush, rect, Localization.TextFormats.CenterCenter);
                            }
                        }
                    }
                }
            }
            // The clip is reset so drawing done after the scale is not limited to its strip.
            format.Dispose();
            gr.ResetClip();
        }

        /// <summary>
        /// Maps a separator level to the level actually shown. Week and month fall to day when
        /// their option is off. Year falls to month and is then normalised again, so it ends at day
        /// when both year and month are off. Intraday and day pass through unchanged.
        /// </summary>
        private PeriodType NormalizePeriod(PeriodType changeType) {
            PeriodType category = changeType;
            switch (changeType) {
                case PeriodType.Week:
                    if (!this.drx.dss) {
                        category = PeriodType.Day;
                    }
                    return category;

                case PeriodType.Month:
                    if (!this.drx.dsq) {
                        category = PeriodType.Day;
                    }
                    return category;

                case PeriodType.Year:
                    if (!this.drx.dsr) {
                        category = PeriodType.Month;
                        category = this.NormalizePeriod(category);
                    }
                    return category;
            }
            return category;
        }

        /// <summary>
        /// Returns the taller of the normal and bold label fonts plus 4 pixels, or the current
        /// scale height if reading the fonts throws.
        /// </summary>
        public int GetRowHeight() {
            try {
                int height = this.drx.dck.Height;
                int boldHeight = this.drx.dti.Height;
                if (height < boldHeight) {
                    height = boldHeight;
                }
                return (height + 4);
            } catch (Exception) {
                return this.ScaleRegion.Height;
            }
        }

        /// <summary>
        /// Reserves a label's span in the occupancy map and reports whether the text may be drawn.
        /// A span starting past the last pixel fails at once. Its ends are clamped into the map,
        /// written back into the item, and the reservation fails if either end or any pixel between
        /// is already taken. On success, pixels from left up to but not including right are marked
        /// as taken.
        /// </summary>
        private static bool TryReservePixels(LabelItem item, bool[] PixelMap) {
            if (item.dsi > (PixelMap.Length - 1)) {
                return false;
            }
            if (item.dsi < 0) {
                item.dsi = 0;
            }
            if (item.dsj < 0) {
                item.dsj = 0;
            }
            if (item.dsj > (PixelMap.Length - 1)) {
                item.dsj = PixelMap.Length - 1;
            }
            if (PixelMap[item.dsi] || PixelMap[item.dsj]) {
                return false;
            }
            for (int i = item.dsi + 1; i < (item.dsj - 1); i++) {
                if (PixelMap[i]) {
                    return false;
                }
            }
            for (int j = item.dsi; j < item.dsj; j++) {
                PixelMap[j] = true;
            }
            return true;
        }

        public override void ThemeChanged() {
            base.ThemeChanged();
        }

        /// <summary>
        /// Starts a drag only for a left-button press inside the scale, storing the press point as
        /// the anchor; any other left press clears the drag state.
        /// </summary>
        public override bool ProcessMouseDown(ChartHitMouseEventArgs e) {
            if (!base.Visible || (e.Button != MouseButtons.Left)) {
                return false;
            }
            this.dsd = DragState.None;
            if (!this.ScaleRegion.Contains(e.Location)) {
                return false;
            }
            this.dsd = DragState.Dragging;
            this.dry = e.Location;
            return true;
        }

        /// <summary>
        /// While dragging, each movement of more than 15 pixels from the anchor sends one
        /// ScrollChart action in that direction and moves the anchor. A long drag therefore scrolls
        /// in steps, and every move is reported as handled.
        /// </summary>
        public override bool ProcessMouseMove(ChartHitMouseEventArgs e) {
            if (!base.Visible) {
                return false;
            }
            if (this.dsd == DragState.Dragging) {
                int x = this.dry.X;
                int delta = e.Location.X - x;
                if (Math.Abs(delta) > 15) {
                    if (delta > 0) {
                        this.dsc.ProcessAdvancedChartAction(ContextMenuFactory.ezc(MenuAction.ScrollChart, new ChartActionArgs(ChartDragDirection.Right, e.Location), true), false);
                    } else {
                        this.dsc.ProcessAdvancedChartAction(ContextMenuFactory.ezc(MenuAction.ScrollChart, new ChartActionArgs(ChartDragDirection.Left, e.Location), true), false);
                    }
                    this.dry = e.Location;
                }
                e.Handled = true;
                return true;
            }
            return base.ProcessMouseMove(e);
        }

        /// <summary>
        /// Always ends the drag and returns false, so the release stays available to other
        /// handlers.
        /// </summary>
        public override bool ProcessMouseUp(ChartHitMouseEventArgs e) {
            this.dsd = DragState.None;
            base.ProcessMouseUp(e);
            return false;
        }

        /// <summary>
        /// Shows the horizontal resize cursor only during a drag while the pointer is strictly
        /// inside the scale's bounds; otherwise null leaves the choice to other code.
        /// </summary>
        internal override Cursor GetCursor(ChartHitMouseEventArgs e) {
            if ((this.dsd == DragState.Dragging) && (((e.Location.X > this.ScaleRegion.Left) && (e.Location.X < this.ScaleRegion.Right)) && ((e.Location.Y > this.ScaleRegion.Top) && (e.Location.Y < this.ScaleRegion.Bottom)))) {
                return Cursors.SizeWE;
            }
            return null;
        }

        /// <summary>
        /// Clicks outside the scale, while hidden, or with the menu option off get the base menu.
        /// Otherwise the menu has a separators submenu with day, week, month and year entries, a
        /// format entry, and a settings entry that is left out in read-only mode.
        /// </summary>
        public override ContextMenuStrip GetContextMenu(MouseEventArgs e, AdvancedChartBase chart) {
            if (!base.Visible || !this.ScaleRegion.Contains(e.Location)) {
                return base.GetContextMenu(e, chart);
            }
            if (!this.drx.dtj) {
                return base.GetContextMenu(e, chart);
            }
            List<Menus.MenuItem> tabButtons = new List<Menus.MenuItem>();
            Menus.MenuItem dictionary = new Menus.MenuItem(ContextMenuFactory.ezc(MenuAction.TimeSeparators, null, true));
            dictionary.ChildrenItems.Add(new Menus.MenuItem(ContextMenuFactory.ezc(MenuAction.TimeSeparators, PeriodType.Day, true)));
            dictionary.ChildrenItems.Add(new Menus.MenuItem(ContextMenuFactory.ezc(MenuAction.TimeSeparators, PeriodType.Week, true)));
            dictionary.ChildrenItems.Add(new Menus.MenuItem(ContextMenuFactory.ezc(MenuAction.TimeSeparators, PeriodType.Month, true)));
            dictionary.ChildrenItems.Add(new Menus.MenuItem(ContextMenuFactory.ezc(MenuAction.TimeSeparators, PeriodType.Year, true)));
            tabButtons.Add(dictionary);
            tabButtons.Add(new Menus.MenuItem(ContextMenuFactory.ezc(MenuAction.TimeScaleFormat, null, true)));
            if (!com.TalnoNor.Trading.util.Utils.IsReadOnlyMode) {
                tabButtons.Add(new Menus.MenuItem(ContextMenuFactory.ezc(MenuAction.TimeScaleSettings, null, true)));
            }
            ContextMenuStrip strip2 = new ContextMenuStrip();
            ChartActionProcessor.BuildContextMenu(strip2, tabButtons, chart);
            return strip2;
        }

        #region Fields

        /// <summary>The time scale's area (set by the window layout).</summary>
        public Rectangle ScaleRegion;
        /// <summary>
        /// Rectangle is a struct, so this returns a copy; changing it does not move the scale.
        /// </summary>
        public Rectangle Bounds => ScaleRegion;

        /// <summary>One label of the time scale: its period level, its span and text, and the x of its bar.</summary>
        protected internal class LabelItem
        {
            public LabelItem(PeriodType period, int left, int right, string text, int x)
            {
                dsh = period;
                // Left and right are scale-relative pixels that TryReservePixels may clamp in
                // place.
                dsi = left;
                dsj = right;
                dsk = text;
                dsl = x;
            }

            public PeriodType dsh;
            public int dsi;
            public int dsj;
            public string dsk;
            public int dsl;
        }

        /// <summary>
        /// Settings supplying the pens, brushes, fonts, custom format and the on/off options for
        /// separators, grid lines and the menu.
        /// </summary>
        protected internal TimeScaleSeparators drx;
        /// <summary>
        /// Anchor of the current drag, moved after each scroll step.
        /// </summary>
        protected internal Point dry;
        protected internal int dsa;
        /// <summary>
        /// Ascending candidate tick intervals searched by Draw.
        /// </summary>
        protected internal int[] dsb;
        /// <summary>
        /// Receives the scroll actions raised while dragging on the scale.
        /// </summary>
        protected internal ChartActionProcessor dsc;

        #endregion

        #region Fields

        /// <summary>
        /// Set to Dragging by a press inside the scale and cleared on any release.
        /// </summary>
        protected internal DragState dsd;

        #endregion
    }
}
