/*
 * Draws seasonal reference lines over a price chart: up to three lines, by default spanning 7, 10
 * and 15 years, with only the first shown. For each day of the year ending at the last loaded bar,
 * a line holds the average or median of that calendar day across the previous years. Showing the
 * overlay, or receiving new chart data while it is shown, starts a background history load up to
 * the end of the previous server year. SetNewCashItem then sets SeasonalityError and fills each
 * visible line's Values keyed by date. Draw and FindMinMax read those Values for the dates of the
 * bars on screen, and Draw adds a projected path past the last bar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using ChartItems;
// The time frame's series kinds (SelectionKind) are the chart's own.
using TimeIntervalUtils = global::Charting;

namespace Charting
{
    public class SeasonalityRenderer : ChartIndicatorBase
    {
        /// <summary>
        /// State of one seasonal line. CalculationPeriodYears is the configured span, and
        /// CalculationPeriod is the span actually used: SetNewCashItem resets it to the configured
        /// one and may shrink it to fit the loaded history. Values maps dates of the final history
        /// year to the line's value, and zero entries are skipped when drawing and scaling.
        /// </summary>
        private class SeasonalityLine
        {
            public Dictionary<DateTime, double> Values;
            public bool Visible;
            public int CalculationPeriod;
            public int CalculationPeriodYears;
            public Pen Pen;
            public Pen HideLinesPen;
            public Pen SeasonalityPen;
            public SolidBrush BalloonBrush;

            /// <summary>
            /// SeasonalityPen is left null here and the owner assigns it right after construction.
            /// LineColor and LineWidth must not be set before then, because their setters write to
            /// it.
            /// </summary>
            public SeasonalityLine(bool visible, int periodYears, Color mainColor)
            {
                Values = new Dictionary<DateTime, double>();
                Visible = visible;
                CalculationPeriodYears = CalculationPeriod = periodYears;
                Pen = new Pen(mainColor);
                HideLinesPen = new Pen(Pen.Color);
                BalloonBrush = new SolidBrush(Pen.Color);
            }

            #region Color && size

            public Color LineColor
            {
                get { return Pen.Color; }
                set
                {
                    Pen.Color = value;
                    SeasonalityPen.Color = value;
                    // The hide pen keeps the line color at alpha 40, a translucent copy of the
                    // line.
                    HideLinesPen.Color = Color.FromArgb(40, value);
                    BalloonBrush.Color = value;
                }
            }

            public float LineWidth
            {
                get { return Pen.Width; }
                set
                {
                    Pen.Width = value;
                    SeasonalityPen.Width = value;
                    // The hide pen stays 6 pixels wider than the line, e.g. width 1 gives 7.
                    HideLinesPen.Width = value + 6;
                }
            }

            #endregion
        }

        /// <summary>
        /// Setting the flag either way calls LoadHistoryNew, which returns at once when hidden.
        /// Hiding does not clear loaded Values; Draw simply checks the flag.
        /// </summary>
        public override bool Visible
        {
            get { return base.Visible; }
            set
            {
                base.Visible = value;
                LoadHistoryNew();
            }
        }

        /// <summary>
        /// Widens min and max over the seasonal values found for the dates of the bars in
        /// m_Chart.eiy's series. In the main window each value is converted by the series scale
        /// type: raw for DataMode.Open, LogScale for High, RelativeScale for Low; other windows use
        /// raw values. Returns false when hidden, when there are no bars, when SeasonalityError is
        /// set or when the item's period is under 60. Otherwise it returns true, even if no date
        /// matched and min and max keep their starting extremes.
        /// </summary>
        public override bool FindMinMax(out double min, out double max, ChartWindow ww)
        {
            min = Double.MaxValue;
            max = Double.MinValue;
            if (!Visible)
                return false;
            var cashItemSeries = m_Chart.eiy.Series as ChartSeries2;

            DataMode dataType = (ww.IsMainWindow && cashItemSeries != null ? cashItemSeries.Settings.ScaleType : DataMode.Open);
            if (cashItemSeries == null || cashItemSeries.List == null || cashItemSeries.List.Count == 0 ||
                SeasonalityError != SesonalityErrorEnum.None || cashItemSeries.CashItem.Period < 60)
                return false;

            foreach (var settings in m_Settings)
            {
                if (settings.Visible == false)
                    continue;
                for (int i = cashItemSeries.List.Count - 1; i >= 0; i--)
                {
                    // Only the bar's calendar date is used, matching how Values are keyed. Zero
                    // entries count as missing.
                    var xDate = cashItemSeries.List[i].RightTime.Date;

                    if (settings.Values.ContainsKey(xDate) && settings.Values[xDate] != 0)
                    {
                        double value = 0;
                        switch (dataType)
                        {
                            case DataMode.Open: value = settings.Values[xDate];
                                break;
                            case DataMode.High: value = cashItemSeries.Settings.LogScale.ToScale(settings.Values[xDate]);
                                break;
                            case DataMode.Low: value = cashItemSeries.Settings.RelativeScale.ToScale(settings.Values[xDate]);
                                break;
                        }
                        if (value > max) max = value;
                        if (value < min) min = value;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Redraws the chart only when the error actually changes. Draw shows nothing while the
        /// error is anything but None.
        /// </summary>
        public SesonalityErrorEnum SeasonalityError
        {
            get { return m_SeasoalityError; }
            set
            {
                if (m_SeasoalityError == value)
                    return;

                m_SeasoalityError = value;
                m_Chart.RequestRedraw();
            }
        }

        /// <summary>
        /// The order here matters. Visible = false runs LoadHistoryNew, which exits at its first
        /// check, so the chart is not needed yet. Each line's SeasonalityPen is assigned before
        /// ThemeChanged sets LineColor, which writes to it. SetNewCashItem(null) clears the lines
        /// without touching SeasonalityError, which would need m_Chart for its redraw.
        /// </summary>
        public SeasonalityRenderer(AdvancedChartControl chart)
        {
            m_IsAutoMode = true;
            Visible = false;
            UseInAutoscale = true;
            m_Chart = chart;
            m_Chart.LoadHistoryNewFinished += Chart_DataReceived;
            // MovingShiftPeriod is how many days past the last bar's date Draw projects.
            // OffsetFromEnd = 1 makes the smoothing in SetNewCashItem use each day alone.
            MovingShiftPeriod = 20;
            m_Thickness = 5;
            OffsetFromEnd = 1;
            m_Settings1 = new SeasonalityLine(true, 7, ThemeManager.Instance.ActiveTheme.Colors.Chart_SesonalityLine_1_Color);
            m_Settings1.SeasonalityPen = Utils.GetThicknessForSeasonality(m_Settings1.LineColor, (int)m_Settings1.LineWidth, m_Thickness);
            m_Settings2 = new SeasonalityLine(false, 10, ThemeManager.Instance.ActiveTheme.Colors.Chart_SesonalityLine_2_Color);
            m_Settings2.SeasonalityPen = Utils.GetThicknessForSeasonality(m_Settings2.LineColor, (int)m_Settings2.LineWidth, m_Thickness);
            m_Settings3 = new SeasonalityLine(false, 15, ThemeManager.Instance.ActiveTheme.Colors.Chart_SesonalityLine_3_Color);
            m_Settings3.SeasonalityPen = Utils.GetThicknessForSeasonality(m_Settings3.LineColor, (int)m_Settings3.LineWidth, m_Thickness);
            m_Settings = new List<SeasonalityLine> { m_Settings1, m_Settings2, m_Settings3 };

            SetNewCashItem(null);
            ThemeChanged();
        }

        /// <summary>
        /// First checks the user's chart permission and that an item, time frame and instrument
        /// description exist. It then aborts and drops any earlier load thread and rejects
        /// unsuitable time frames by setting SeasonalityError. It never resets the error to None
        /// itself; SetNewCashItem does that once the load has data. Exceptions, including any from
        /// Abort, are swallowed.
        /// </summary>
        private void LoadHistoryNew()
        {
            if (!Visible)
                return;
            if (!UserSession.Current.IsFunctionAllowed(global::com.TalnoNor.Trading.RulesSet.FUNCTION_CHART) || m_Chart.CurrentCashItem == null ||
                m_Chart.CurrentTimeFrame == null || m_Chart.CurrentCashItem.InstrumentDescription == null)
                return;
            try
            {
                if (m_LoadThread != null)
                {
                    try
                    {
                        m_LoadThread.Abort();
                        m_LoadThread = null;
                    }
                    catch
                    {
                    }
                }
                // Only default chart data with a bar base series and a positive period other than
                // 2011 is accepted; anything else is WrongAgregation. Periods from 1 to 239 then
                // give WrongPeriod.
                if (m_Chart.CurrentTimeFrame.ChartDataType != ChartDataType.Default ||
                    m_Chart.CurrentTimeFrame.GetActualBaseSeriesTypeInWindow() != TimeIntervalUtils.SelectionKind.Bar ||
                    m_Chart.CurrentTimeFrame.Period == 2011 ||
                    m_Chart.CurrentTimeFrame.Period <= 0)
                {
                    SeasonalityError = SesonalityErrorEnum.WrongAgregation;
                    return;
                }
                if (m_Chart.CurrentTimeFrame.Period < 240)
                {
                    SeasonalityError = SesonalityErrorEnum.WrongPeriod;
                    return;
                }

                // The callback runs LoadHistoryThreadNew with no state. The returned thread is
                // kept so a later call can abort it.
                m_LoadThread = AppHost.ThreadPoolHost.Run(new WaitCallback(LoadHistoryThreadNew), null);
                m_LoadThread.Name = "AdvancedChartSesonalityRenderer::LoadHistoryNew()";
            }
            catch { }
        }

        /// <summary>
        /// Takes the chart's history request, sets its range from the start of 1972 to the last day
        /// of the year before the current server year, and fetches the item at the current time
        /// frame's period. The result goes to SetNewCashItem. Any failure is swallowed and leaves
        /// the lines as they were.
        /// </summary>
        private void LoadHistoryThreadNew(object obj)
        {
            try
            {
                m_HistoryParams = m_Chart.CreateHistoryParams();
                m_HistoryParams.StartTicks = new DateTime(1972, 1, 1).Ticks;
                m_HistoryParams.EndTicks = new DateTime(Utils.ServerTime.Year - 1, 12, 31).Ticks;
                Charting3.ChartHost item = UserSession.Current.GetCashItem(m_Chart.CurrentCashItem.InstrumentDescription, m_Chart.CurrentCashItem.TimeFrame.Period, 0, null, false, m_HistoryParams);
                SetNewCashItem(item);
            }
            catch { }
        }

        /// <summary>
        /// Rebuilds every line from the loaded item in five passes: collect bar values per date,
        /// fill gaps, aggregate each calendar day across years, optionally change how many days are
        /// written, then smooth and store into Values. A null item only clears the lines and resets
        /// their periods, leaving the error unchanged.
        /// </summary>
        private void SetNewCashItem(Charting3.ChartHost newCashItem)
        {
            m_NewCashItem = newCashItem;

            // Clearing first means a null or empty load leaves empty lines rather than stale ones.
            foreach (var settings in m_Settings)
            {
                settings.Values.Clear();
                settings.CalculationPeriod = settings.CalculationPeriodYears;
            }
            List<Dictionary<DateTime, double>> seasonalityData = new List<Dictionary<DateTime, double>>
            {
                new Dictionary<DateTime, double>(),
                new Dictionary<DateTime, double>(),
                new Dictionary<DateTime, double>()
            };

            if (newCashItem == null)
                return;
            DateTime maxDate = newCashItem.b.Count > 0 ? newCashItem.b.Max(d => d.RightTime) : DateTime.MinValue;
            // Period under 240 gives WrongPeriod. Less than 720 days from the first bar's start to
            // the latest bar's end gives HistoryLess; for example, 700 days does. No bars give
            // DayHistoryNotAvailable, and anything else gives None.
            if (newCashItem.b.Count > 0)
            {
                if (newCashItem.Period < 240)
                    SeasonalityError = SesonalityErrorEnum.WrongPeriod;
                else if ((maxDate - newCashItem.b[0].LeftTime).TotalDays < 720)
                    SeasonalityError = SesonalityErrorEnum.HistoryLess;
                else SeasonalityError = SesonalityErrorEnum.None;
            }
            else SeasonalityError = SesonalityErrorEnum.DayHistoryNotAvailable;

            if (newCashItem.Count > 0)
            {
                // year is the year of the latest bar. seasonalityDate, the last bar's end date,
                // anchors every later pass.
                int year = maxDate.Year;
                DateTime seasonalityDate = newCashItem.b[newCashItem.Count - 1].RightTime.Date;
                foreach (Charting3.BaseInterval t in newCashItem.b)
                {
                    for (int j = 0; j < m_Settings.Count; j++)
                    {
                        // Shrinks a line's period when history starts too late. With latest year Y
                        // and history from Y-5, a 7-year line gets Y - (Y-5) - 1 = 4. Once shrunk,
                        // the test no longer holds, so this changes each line at most once. It
                        // runs before the visibility check, so hidden lines are adjusted too.
                        if (newCashItem.b[0].LeftTime.Year > year - m_Settings[j].CalculationPeriod - 1)
                            m_Settings[j].CalculationPeriod = year - newCashItem.b[0].LeftTime.Year - 1;
                        if (m_Settings[j].Visible == false)
                            continue;

                        // Collects bars from year Y - period - 1 through Y - 1, e.g. Y-5 to Y-1
                        // for period 4. The latest year itself is excluded.
                        if (t.LeftTime.Year >= year - m_Settings[j].CalculationPeriod - 1 && t.LeftTime.Year < year)
                        {
                            if (t.LeftTime.Year == m_Settings[j].CalculationPeriod - 1 &&
                                t.LeftTime.Day > seasonalityDate.Day && t.LeftTime.Month > seasonalityDate.Month)
                                continue;
                            if (t.LeftTime.Year == year - 1 &&
                                t.LeftTime.Day > seasonalityDate.Day && t.LeftTime.Month > seasonalityDate.Month)
                                continue;
                            // Keys are the bar's start date and the value is the bar's GetData(1).
                            // The first bar seen for a date wins, and later ones for that date are
                            // ignored.
                            if (!seasonalityData[j].ContainsKey(t.LeftTime.Date))
                                seasonalityData[j][t.LeftTime.Date] = t.GetData(1);
                        }    
                    }
                }

                List<Dictionary<DateTime, double>> M_MigeData = new List<Dictionary<DateTime, double>>
                {
                    new Dictionary<DateTime, double>(),
                    new Dictionary<DateTime, double>(),
                    new Dictionary<DateTime, double>()
                };
                // The number of steps the later passes walk back from seasonalityDate: 365, or 366
                // when that date's year is a leap year.
                int daysInYear = !DateTime.IsLeapYear(seasonalityDate.Year) ? 365 : 366;
                for (int i = 0; i < m_Settings.Count; i++)
                {
                    if (m_Settings[i].Visible == false)
                        continue;

                    // Gap fill walks forward day by day from period + 1 years before
                    // seasonalityDate up to it. Each missing date gets the last value seen, or 0
                    // before the first bar. 29 February is skipped.
                    DateTime tmp = seasonalityDate.AddYears(-m_Settings[i].CalculationPeriod - 1);

                    DateTime end = seasonalityDate;
                    double last = 0;
                    while (tmp <= end)
                    {
                        if (tmp.Month == 2 && tmp.Day == 29)
                        {
                            tmp = tmp.AddDays(1);
                            continue;
                        }

                        if (!seasonalityData[i].ContainsKey(tmp))
                            seasonalityData[i][tmp] = last;
                        else
                            last = seasonalityData[i][tmp];
                        tmp = tmp.AddDays(1);
                    }
                }

                // For each day walking back from seasonalityDate, combines the same calendar day
                // in each of the previous CalculationPeriod years. The result is keyed by that day
                // moved into year 1, so the key carries only month and day. 29 February is skipped
                // because AddYears would fold it onto 28 February; the skip still uses up one
                // step.
                for (int j = 0; j < m_Settings.Count; j++)
                {
                    DateTime xDate = seasonalityDate;
                    int cnt = daysInYear;
                    while (cnt > 0)//foreach day calc value
                    {
                        if (xDate.Month == 2 && xDate.Day == 29)
                        {
                            xDate = xDate.AddDays(-1);
                            cnt--;
                            continue;
                        }
                        switch (m_CalcType)
                        {
                            case CalcType.Average:
                                double value = 0;
                                int cnt1 = 0;
                                // Sums the values found for the same day 1 to CalculationPeriod
                                // years back and divides by CalculationPeriod. For example, values
                                // 10, 12 and 14 with period 3 give 12.
                                for (int i = 0; i < m_Settings[j].CalculationPeriod; i++)
                                {
                                    int offset = i + 1;
                                    DateTime sDate = xDate.AddYears(-offset);
                                    if (seasonalityData[j].ContainsKey(sDate))
                                    {
                                        cnt1++;
                                        value += seasonalityData[j][sDate];
                                    }
                                }
                                M_MigeData[j][xDate.AddYears(-(xDate.Year - 1))] = value / m_Settings[j].CalculationPeriod;
                                break;
                            case CalcType.Median:
                                // Years with no value stay 0 in the array. After sorting, an odd
                                // count takes the middle item and an even count averages the two
                                // middle ones, e.g. sorted 3, 5, 8, 9 gives (5 + 8) / 2 = 6.5.
                                double[] vv = new double[m_Settings[j].CalculationPeriod];
                                for (int i = 0; i < m_Settings[j].CalculationPeriod; i++)
                                {
                                    int offset = i + 1;
                                    DateTime sDate = xDate.AddYears(-offset);
                                    if (seasonalityData[j].ContainsKey(sDate))
                                        vv[i] = seasonalityData[j][sDate];
                                }
                                Array.Sort(vv);
                                if (vv.Length % 2 == 0)
                                {
                                    int eI = (int)Math.Floor(vv.Length / 2.0);
                                    M_MigeData[j][xDate.AddYears(-(xDate.Year - 1))] = (vv[eI] + vv[eI - 1])/2.0;
                                }
                                else
                                    M_MigeData[j][xDate.AddYears(-(xDate.Year - 1))] = vv[(int)Math.Floor(vv.Length / 2.0)];
                                break;
                        }
                        cnt--;
                        xDate = xDate.AddDays(-1);
                    }
                }

                // When not in auto mode, the number of days written becomes the whole days from
                // the current item's end of history to seasonalityDate. Any failure keeps the year
                // length.
                if(m_IsAutoMode == false)
                {
                    try
                    {
                        if(m_Chart.eiy.Series != null)
                            daysInYear = (int)(seasonalityDate - m_Chart.CurrentCashItem.EndOfHistory).TotalDays;
                    }
                    catch { }
                }
                //////////////OFFSET date and set values to the right time
                for (int j = 0; j < m_Settings.Count; j++)
                {
                    DateTime xDate = seasonalityDate;
                    for (int i = 0; i < daysInYear; i++)
                    {
                        if (xDate.Month == 2 && xDate.Day == 29)
                        {
                            xDate = xDate.AddDays(-1);
                            continue;
                        }
                        if (M_MigeData[j][xDate.Date.AddYears(-(xDate.Year - 1))] != 0)
                        {
                            int offsetCnt = 0;
                            double val = 0;
                            for (int k = 0; k < OffsetFromEnd; k++)
                            {
                                DateTime controlDt = xDate.Date.AddDays(-k);
                                controlDt = controlDt.AddYears(-(controlDt.Year - 1));
                                if (M_MigeData[j][controlDt] != 0)
                                {
                                    val += M_MigeData[j][controlDt];
                                    offsetCnt++;
                                }
                            }
                            m_Settings[j].Values[xDate] = val == 0 || offsetCnt == 0 ? 0 : val / offsetCnt;
                        }
                        xDate = xDate.AddDays(-1);
                    }
                }
            }
        }

        public void OnCashItemUpdated(ChartItems.IChartItem<ChartPropertyKey> item)
        {
        }

        /// <summary>
        /// Runs when the chart finishes loading history. It empties the lines at once, then reloads
        /// seasonal history if the overlay is shown.
        /// </summary>
        private void Chart_DataReceived(Charting3.ChartHost obj)
        {
            SetNewCashItem(null);
            if(Visible)
                LoadHistoryNew();
        }

        /// <summary>
        /// For each visible line with values, builds two paths from the bars on screen, newest
        /// first: the statistics path from each bar's own date, and a projection path. Both are
        /// drawn with tension 0, so as straight segments, each with a 7-pixel halo at alpha 40. The
        /// statistics path also gets a years balloon. Any exception ends the draw, and the clip is
        /// reset in every case.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            var cashItemSeries = ((DrawParams)advParams).SeriesRenderer.Series as ChartSeries2;
            if (!Visible || cashItemSeries == null || cashItemSeries.CashItem == null || SeasonalityError != SesonalityErrorEnum.None)
                return;

            try
            {
                gr.SetClip(window.ClientRectangle);
                DataMode dataType = (window.IsMainWindow && cashItemSeries != null ? cashItemSeries.Settings.ScaleType : DataMode.Open);
                var anyDayInNextYear = DateTime.MaxValue;
                if (cashItemSeries.CashItem.Count > 0)
                    anyDayInNextYear = cashItemSeries.CashItem.b[cashItemSeries.CashItem.Count-1].RightTime;

                foreach (var settings in m_Settings)
                {
                    if (settings.Visible == false || settings.Values.Count <= 0)
                        continue;
                    GraphicsPath futureProjectionPath = new GraphicsPath();
                    GraphicsPath mathStatPath = new GraphicsPath();

                    int prevPointX = 0;
                    int prevYPointX = 0;
                    int futurePrevPointX = 0;
                    int futurePrevYPointX = 0;

                    var anyDayInNextYearTmp = anyDayInNextYear.Date;
                    var anyDayInNextYearTmp7days = anyDayInNextYear.Date.AddDays((int)MovingShiftPeriod);
                    // In auto mode, bars ending more than one year before the last bar's date are
                    // skipped. Otherwise DateTime.MinValue lets every bar through.
                    var nextYearFilter = m_IsAutoMode ? anyDayInNextYearTmp.AddYears(-1) : DateTime.MinValue;
                    var cashItems = cashItemSeries.List;
                    for (int i = cashItems.Count - 1; i >= 0; i--)
                    {
                        if (nextYearFilter > cashItems[i].RightTime)
                            continue;

                        var anyDay = cashItems[i].RightTime.Date;

                        AddPointToGraphicPath(mathStatPath, ref prevPointX, ref prevYPointX, anyDay, settings, window, dataType, cashItemSeries, false);

                        // Bars after the last bar's date but within MovingShiftPeriod days of it
                        // add a projected point, taken from the same day one year earlier. A bar
                        // on the last bar's date adds its own unprojected value, the same point
                        // the statistics path has there.
                        if (cashItems[i].RightTime <= anyDayInNextYearTmp7days && cashItems[i].RightTime.Date > anyDayInNextYearTmp)
                        {
                            anyDay = anyDay.AddYears(-1);
                            AddPointToGraphicPath(futureProjectionPath, ref futurePrevPointX, ref futurePrevYPointX, anyDay, settings, window, dataType, cashItemSeries, true);
                        }
                        else if (cashItems[i].RightTime.Date == anyDayInNextYearTmp)
                            AddPointToGraphicPath(futureProjectionPath, ref futurePrevPointX, ref futurePrevYPointX, anyDay, settings, window, dataType, cashItemSeries, false);
                    }
                    // High-quality smoothing is used only while drawing this line and restored
                    // after it.
                    var smoothingMode = gr.SmoothingMode;
                    gr.SmoothingMode = SmoothingMode.HighQuality;

                    // Draw future projection path.
                    if (futureProjectionPath.PointCount > 1)
                    {
                        gr.DrawCurve(settings.SeasonalityPen, futureProjectionPath.PathPoints, 0);
                        gr.DrawCurve(new Pen(Color.FromArgb(40, settings.Pen.Color), 7), futureProjectionPath.PathPoints, 0);
                    }

                    // Draw math stat path and value balloon.
                    if (mathStatPath.PointCount > 1)
                    {
                        gr.DrawCurve(settings.Pen, mathStatPath.PathPoints, 0);
                        gr.DrawCurve(new Pen(Color.FromArgb(40, settings.Pen.Color), 7), mathStatPath.PathPoints, 0);
                        string yearsText = settings.CalculationPeriod.ToString() + " years";
                        Font yearsFont = AppHost.AppContext2.GetInstance().FontList.GetYearsFont();
                        // PathPoints[0] is the first point added, the newest bar with a value, so
                        // the balloon marks that point and sits 10 pixels above it.
                        int balloonPositionX = (int)mathStatPath.PathPoints[0].X;
                        int balloonPositionY = (int)mathStatPath.PathPoints[0].Y;
                        int balloonHeight = yearsFont.Height;
                        int balloonWidth = (int)gr.MeasureString(yearsText, yearsFont).Width;
                        const int roundingRadius = 2;//radius of quadratic curve to round corners of data balloon
                        const int verticalBalloonOffset = 5;// need to get top balloon data above vertical line
                        const int horizontalBalloonOffset = 5;
                        // The 6-pixel dot starts 4 pixels left of and above the point, so it sits
                        // slightly up and left of centre.
                        gr.FillEllipse(settings.BalloonBrush, balloonPositionX - 4, balloonPositionY - 4, 6, 6);//drow point on curve and balloon, that's hold data

                        Rectangle mgRec = new Rectangle(balloonPositionX - balloonWidth / 2, balloonPositionY - balloonHeight - 10, balloonWidth - 1, balloonHeight);
                        // The balloon outline reuses the path variable. Four small arcs round the
                        // corners of the text rectangle, then three lines cut a triangle 5 pixels
                        // deep and 10 wide under its middle, pointing down toward the dot.
                        mathStatPath = new GraphicsPath();
                        mathStatPath.AddArc(mgRec.X, mgRec.Bottom - roundingRadius, roundingRadius, roundingRadius, 90, 100);//round corners for data balloon
                        mathStatPath.AddArc(mgRec.X, mgRec.Y, roundingRadius, roundingRadius, 180, 100);
                        mathStatPath.AddArc(mgRec.Right - roundingRadius, mgRec.Y, roundingRadius, roundingRadius, 270, 100);
                        mathStatPath.AddArc(mgRec.Right - roundingRadius, mgRec.Bottom - roundingRadius, roundingRadius, roundingRadius, 0, 100);
                        mathStatPath.AddLine(mgRec.Right - roundingRadius, mgRec.Bottom, mgRec.X + mgRec.Width/2 + horizontalBalloonOffset, mgRec.Bottom);// add line for draw triagle baloon corner
                        mathStatPath.AddLine(mgRec.X + mgRec.Width/2 + horizontalBalloonOffset, mgRec.Bottom, mgRec.X + mgRec.Width / 2, mgRec.Bottom + verticalBalloonOffset);// add line for draw triagle balloon corner
                        mathStatPath.AddLine(mgRec.X + mgRec.Width / 2, mgRec.Bottom + verticalBalloonOffset, mgRec.X + mgRec.Width / 2 - horizontalBalloonOffset, mgRec.Bottom);// add line for draw triagle balloon corner
                        mathStatPath.CloseFigure();
                        gr.FillPath(settings.BalloonBrush, mathStatPath);
                        gr.DrawPath(settings.Pen, mathStatPath);
                        gr.DrawString(yearsText, yearsFont, Brushes.White, mgRec, Localization.TextFormats.CenterCenter);//draw string year ballon
                    }
                    gr.SmoothingMode = smoothingMode;

                }
            }
            catch (Exception e)
            {
                return;
            }
            finally
            {
                gr.ResetClip();
            }
        }

        /// <summary>
        /// Adds one segment ending at the seasonal value for day, and skips days with no nonzero
        /// value. A future point is raised by the line's change from one year minus one day before
        /// the last bar's date up to that date, then moved a year forward. For example, 100 with
        /// the line at 102 and 105 on those dates is drawn at 103. If either date has no value, the
        /// indexer throws and Draw's catch ends the draw.
        /// </summary>
        private void AddPointToGraphicPath(GraphicsPath path, ref int prevX, ref int prevY, DateTime day, SeasonalityLine lsett, ChartWindow window, DataMode dataType, ChartSeries2 cashItemSeries, bool future)
        {
            if (!lsett.Values.ContainsKey(day))
                return;
            double value = lsett.Values[day];
            if (future)
            {
                value = value + (lsett.Values[cashItemSeries.CashItem.b[cashItemSeries.CashItem.Count - 1].RightTime.Date] - lsett.Values[cashItemSeries.CashItem.b[cashItemSeries.CashItem.Count - 1].RightTime.AddYears(-1).AddDays(1).Date]);
            }
            if (value == 0)
                return;
            if (future) day = day.AddYears(1);

            // x is taken at 12 hours before the start of the day.
            DateTime dayCore = day.AddHours(-12);
            long dayTicks = dayCore.Ticks;
            int px = (int)(window.Scale.TimeToPixel((decimal)dayTicks, null));
            int py = 0;
            switch (dataType)
            {
                case DataMode.Open: py = (int)(window.Scale.PriceToValue(value)); break;
                case DataMode.High: py = (int)Math.Round(window.Scale.PriceToValue(cashItemSeries.Settings.LogScale.ToScale(value)), 0); break;
                case DataMode.Low: py = (int)Math.Round(window.Scale.PriceToValue(cashItemSeries.Settings.RelativeScale.ToScale(value)), 0); break;
            }
            // A segment is added only when the previous point has nonzero x and y, so the first
            // call just records its position.
            if (prevX != 0 && prevY != 0)
                path.AddLine(prevX, prevY, px, py);
            prevX = px;
            prevY = py;
        }

        /// <summary>
        /// Unsubscribes from the chart's load event only when the chart and its current item exist,
        /// ignoring any failure. It then drops the chart and the loaded item before the base clears
        /// the series and owner.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                if(m_Chart != null && m_Chart.CurrentCashItem != null)
                    m_Chart.LoadHistoryNewFinished -= Chart_DataReceived;
            }
            catch
            {
            }
            m_NewCashItem = null;
            m_Chart = null;
            base.Dispose();
        }

        #region Properties

        public override ArrayList Properties => base.Properties;

        #endregion

        #region Localize

        public override void callBack(ArrayList properties)
        {

        }

        #region Fields

        /// <summary>
        /// Selects the Average or Median aggregation in SetNewCashItem.
        /// </summary>
        private CalcType m_CalcType;

        private Charting3.ChartHost m_NewCashItem;

        // The history request of the seasonality's load (the chart builds it: CreateHistoryParams).
        private Charting3.HistoryRequest m_HistoryParams;

        private Thread m_LoadThread;

        private int m_Thickness;

        /// <summary>
        /// Set true by the constructor. Draw then shows only the last year of bars, and
        /// SetNewCashItem writes one year of days.
        /// </summary>
        private bool m_IsAutoMode;

        private AdvancedChartControl m_Chart;

        private SesonalityErrorEnum m_SeasoalityError;

        private SeasonalityLine m_Settings1;
        private SeasonalityLine m_Settings2;
        private SeasonalityLine m_Settings3;
        private List<SeasonalityLine> m_Settings;

        private int MovingShiftPeriod = 0; // day count to display
        /// <summary>
        /// The number of days, ending at each day, whose nonzero aggregates are averaged. 1 from
        /// the constructor means no smoothing.
        /// </summary>
        private int OffsetFromEnd = 0;

        #endregion

        /// <summary>
        /// Recolors the three lines from the active theme. Each LineColor set also updates the
        /// seasonality pen, the alpha-40 hide pen and the balloon brush.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            m_Settings1.LineColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_SesonalityLine_1_Color;
            m_Settings2.LineColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_SesonalityLine_2_Color;
            m_Settings3.LineColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_SesonalityLine_3_Color;

        }
        #endregion

        #region Fields the code above uses

        public SesonalityErrorEnum Error { get; set; }

        #endregion
    }
}
