/*
 * Keeps a date range as two sticks whose Data holds DateTime tick counts, and exposes the earlier
 * and later one as RangeStart and RangeEnd. SetRange sorts the two values, can shorten the range
 * to a maximum period or bar count, and then calls FireOnRangeChanged. That method may report a
 * range lying inside one bar as that bar's full interval. InitializeDateRange must run before the
 * range members are used, since they index Sticks[0] and Sticks[1] directly.
 */
using Charting;
using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.AdvancedChartNamespace;

namespace App.Charting
{
    public partial class DateRangeController : RangeSeriesBase, IRangeSeries
    {
        public DateRangeController(ChartControl chart, DateRangeStickGroup settings) : base(chart, settings)
        {
            // A value of -1 turns the length limit off: CheckPeriodLenth returns false unless both
            // limits are set to something else.
            maxPeriodLength = -1;
            maxBarCount = -1;
            advancedChart = (AdvancedChart2) chart;
        }

        public DateTime RangeStart
        {
            get { return DateTime.FromBinary((long) Math.Min(StickGroup.Sticks[0].Data, StickGroup.Sticks[1].Data)); }
        }


        public DateTime RangeEnd
        {
            get { return DateTime.FromBinary((long) Math.Max(StickGroup.Sticks[0].Data, StickGroup.Sticks[1].Data)); }
        }


        public void SetDeafaultRange(ChartWindow2 ww, bool forceSet = false)
        {
            if (StickGroup.IsDefined && !forceSet)
                return;

            // The default range is inset from each edge by a percentage of the content width. For
            // example, width 800 and a 10 percent margin put the sticks at the values under pixels
            // Left+80 and Right-80.
            var n = ww.ContentRectangle.Width*DefaultMarginPercent/100;

            var fv = (double) ww.Scale.XToValue(ww.ContentRectangle.Left + n);
            var bny = (double) ww.Scale.XToValue(ww.ContentRectangle.Right - n);

            SetRange(fv, bny, ww.Scale as PeriodCalculator);
        }

        public void EnsureDefaultRange()
        {
            // Both sticks start at 0 ticks, which reads back as DateTime.MinValue, so this check
            // also catches a range that was never set.
            if (RangeStart == DateTime.MinValue || !StickGroup.IsDefined)
                SetDeafaultRange(advancedChart.MainWindow, true);
        }

        public override void SetRange(double from, double to, PeriodCalculator pc = null)
        {
            // An exact match with the stored values means nothing changed, so no event is raised.
            if (from == StickGroup.Sticks[0].Data && to == StickGroup.Sticks[1].Data)
                return;

            var dt = new DateTime((long) from);
            var dt1 = new DateTime((long) to);

            // A zero tick count on either side is treated as no value and leaves the range
            // untouched.
            if (dt.Ticks == 0 || dt1.Ticks == 0)
                return;

            var a = dt.Ticks;
            var b = dt1.Ticks;

            StickGroup.Sticks[0].Data = Math.Min(a, b);
            StickGroup.Sticks[1].Data = Math.Max(a, b);

            // When the range is too long, the end is moved to start plus the allowed length. A
            // nonzero interval index uses maxPeriodLength and index 0 uses maxBarCount.
            if (CheckPeriodLenth(pc))
                StickGroup.Sticks[1].Data = StickGroup.Sticks[0].Data + (advancedChart.DataSeries.Source.GetIntervalIndex() != 0 ? CashSeries.GetTicksForPeriod(1, maxPeriodLength) : CashSeries.GetTicksForPeriod(0, maxBarCount));

            FireOnRangeChanged();
        }


        protected override void FireOnRangeChanged()
        {
            // With SnapToBar, a range whose two ends map to the same bar index is reported as that
            // bar's interval From..To, provided the bar and its interval can be found. Otherwise
            // the sorted stick values are reported.
            if (SnapToBar)
            {
                var i = (int) advancedChart.DataSeries.TimeToBarIndex((decimal) StickGroup.Sticks[0].Data, null);
                var i1 = (int) advancedChart.DataSeries.TimeToBarIndex((decimal) StickGroup.Sticks[1].Data, null);

                if (i == i1)
                {
                    var i2 = advancedChart.DataSeries.FindBar(i, SearchMode.Exact);

                    if (i2 >= 0)
                    {
                        var dm = advancedChart.DataSeries.Source.GetInterval(i2);

                        if (dm != null)
                        {
                            RaiseRangeChanged(dm.From, dm.To);
                            return;
                        }
                    }
                }
            }

            RaiseRangeChanged(Math.Min(StickGroup.Sticks[0].Data, StickGroup.Sticks[1].Data), Math.Max(StickGroup.Sticks[0].Data, StickGroup.Sticks[1].Data));
        }

        protected override void InitializeDateRange()
        {
            StickGroup.Sticks = new List<DateRangeStick>
            {
                new DateRangeStick {Data = 0},
                new DateRangeStick {Data = 0}
            };
        }

        protected override void SetData(int index, double data)
        {
            StickGroup.Sticks[index].Data = (long) data;
        }

        protected override string GetFormatedData(double data)
        {
            if (ShowValues)
                return AppCore.ServiceLocator.Current().GetTimeFormatter().Format(DateTime.FromBinary((long) data), AppCore.ServiceLocator.Current().Settings.DCache).ToString();

            // Placeholder text shown when value display is off.
            return "...";
        }

        protected override System.Drawing.Font ScaleFont()
        {
            return advancedChart.Fonts.AxisFont;
        }

        protected override bool CheckPeriodLenth(PeriodCalculator pc)
        {
            if (maxPeriodLength != -1 && maxBarCount != -1 && pc != null)
            {
                var i = (int) pc.ValueToBarIndex((decimal) StickGroup.Sticks[0].Data);
                var i1 = (int) pc.ValueToBarIndex((decimal) StickGroup.Sticks[1].Data);
                // Ratio of the current interval length to the length of interval 1. For example,
                // ratio 5 and 30 bars between the sticks give 150, which exceeds a maxPeriodLength
                // of 100. When the ratio is 0, only the bar count is compared with maxBarCount.
                var i2 = TimeUtils.DepthInterval.GetLength(advancedChart.DataSeries.Source.GetIntervalIndex()) / TimeUtils.DepthInterval.GetLength(1);
                var ja = Math.Abs(i - i1);

                return ja*i2 > maxPeriodLength || i2 == 0 && ja > maxBarCount;
            }

            return false;
        }

        protected override void CheckZeroBar(ChartWindow2 window)
        {
            // Index of the third-from-last bar; with fewer than three bars nothing is clamped. Any
            // stick later than that bar's left time is pulled back to it.
            var i = advancedChart.DataSeries.Source.GetBars().Count - 3;
            if (i < 0)
                return;

            var r = advancedChart.DataSeries.Source.GetBars()[i].LeftTime.Ticks;

            for (var n = 0; n < StickGroup.Sticks.Count; n++)
                if (StickGroup.Sticks[n].Data > r)
                    StickGroup.Sticks[n].Data = r;
        }
    }
}
