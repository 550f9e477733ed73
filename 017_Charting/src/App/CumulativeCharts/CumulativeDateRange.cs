/*
 * Keeps a two-stick date range over a chart's bar series, stores both ends as DateTime tick
 * counts, and reports changes through RaiseRangeChanged. SetRange orders and checks the new ends,
 * may reset the end after CheckPeriodLenth, and then calls FireOnRangeChanged. FireOnRangeChanged
 * widens a range that falls on one bar to that bar's interval when EnableRangeChangedSend is on.
 * SetDeafaultRange and ApplyDefaultRangeIfUnset derive a range from the visible window, and
 * CheckZeroBar caps the ends near the newest items. InitializeDateRange must have created both
 * sticks before any property or method reads them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Charting;
using com.TalnoNor.Trading.AdvancedChartNamespace;

namespace App.CumulativeCharts
{
    /// <summary>
    /// Класс описывает промежуток для анализа при обращении к истории
    /// </summary>
    public partial class CumulativeDateRange : DateRangeRenderer, IChartRangeProvider
    {
        #region Variables

        /// <summary>
        /// Limits read by CheckPeriodLenth; the -1 set in the constructor turns that check off.
        /// </summary>
        private int _minPeriodLenth;

        private int _minPeriodBars;

        private AdvancedChartControl prChart;

        public DateTime RangeStart
        {
            // The sticks hold tick counts, and FromBinary turns a value with no kind bits into an
            // Unspecified DateTime with those ticks. Min and Max keep RangeStart from being later
            // than RangeEnd whatever the stick order.
            get { return DateTime.FromBinary((long) Math.Min(RangeData.Sticks[0].Data, RangeData.Sticks[1].Data)); }
        }

        public DateTime RangeEnd
        {
            get { return DateTime.FromBinary((long) Math.Max(RangeData.Sticks[0].Data, RangeData.Sticks[1].Data)); }
        }

        public bool IsRangeFixed
        {
            get { return RangeData.IsDefault; }
        }
        public bool IsRangeOutsideData
        {
            get
            {
                // With no chart, no series or no bars, the range is not reported as outside.
                var Series = prChart?.CurrentSeries?.Bars;

                if (Series == null || Series.Count == 0)
                {
                    return false;
                }

                DateTime dtf = Series.FirstOrDefault().eev;
                DateTime dtt = Series.LastOrDefault().eev;

                // Outside means wholly after the last bar's time or wholly before the first bar's
                // time; a partial overlap gives false.
                if (RangeStart > dtt)
                    return true;
                if (RangeEnd < dtf)
                    return true;
                return false;
            }
        }
        #endregion

        public CumulativeDateRange(AdvancedChartBase chart, DateRangeSettings settings)
            : base(chart, settings)
        {
            _minPeriodLenth = -1;
            _minPeriodBars = -1;
            // The chart must be an AdvancedChartControl; any other type makes this cast throw
            // InvalidCastException.
            prChart = (AdvancedChartControl)chart;
        }

        /// <summary>
        /// Places the range between SPACE_PART percent insets from each side of the window.
        /// Example: a 1000 px width with SPACE_PART 10 gives sw = 100, so the range covers pixels
        /// 100 to 900. A range that is already set is kept unless forceSet.
        /// </summary>
        public void SetDeafaultRange(ChartWindow ww, bool forceSet = false)
        {
            if (RangeData.IsDefault && !forceSet)
                return;

            var sw = ww.ClientRectangle.Width*SPACE_PART/100;
            double from = (double) ww.Scale.PixelToTime(ww.ClientRectangle.Left + sw);
            double to = (double) ww.Scale.PixelToTime(ww.ClientRectangle.Right - sw);

            // SetRange turns the two times into ticks, orders them and raises the change.
            SetRange(from, to, ww.Scale as CoordinateConverter);
        }

        public void ApplyDefaultRangeIfUnset()
        {
            // A zero start or a range not set yet gets the default range.
            if (RangeStart == DateTime.MinValue || !RangeData.IsDefault)
            {
                // forceSet is passed so that SetDeafaultRange's IsDefault check doesn't return
                // early.
                SetDeafaultRange(prChart.MainWindow, true);
            }
        }

        public override void SetRange(double from, double to, CoordinateConverter pc = null)
        {
            // Identical ends leave the range untouched and raise no event.
            if (from == RangeData.Sticks[0].Data && to == RangeData.Sticks[1].Data) return;

            // The inputs are tick counts; a value below zero or above DateTime.MaxValue.Ticks
            // makes the DateTime constructor throw ArgumentOutOfRangeException.
            var fd = new DateTime((long) from);
            var td = new DateTime((long) to);

            // A zero end is rejected, so this method never sets the sticks back to their initial
            // 0.
            if (fd.Ticks == 0 || td.Ticks == 0) return;
            var fdt = fd.Ticks;
            var tdt = td.Ticks;

            // The ends are stored in order, with the start first.
            RangeData.Sticks[0].Data = Math.Min(fdt, tdt);

            RangeData.Sticks[1].Data = Math.Max(fdt, tdt);

            // When CheckPeriodLenth reports true, the end is reset to the start plus a step from
            // GetStepTicksFor. That step uses _minPeriodLenth for a series with a nonzero period
            // and _minPeriodBars for period 0.
            if (CheckPeriodLenth(pc))
            {
                RangeData.Sticks[1].Data = RangeData.Sticks[0].Data + (prChart.CurrentSeries.CashItem.Period != 0
                                                       ? ChartSeries2.GetStepTicksFor(1, _minPeriodLenth)
                                                       : ChartSeries2.GetStepTicksFor(0, _minPeriodBars));
            }

            FireOnRangeChanged();
        }

        protected override void FireOnRangeChanged()
        {
            // Both ends are mapped to bar indices; when they fall on the same bar, the event
            // reports that bar's interval bounds instead of the stored ticks.
            if (EnableRangeChangedSend)
            {
                int from = (int) prChart.CurrentSeries.TimeToIndex((decimal) RangeData.Sticks[0].Data, null);
                int to = (int) prChart.CurrentSeries.TimeToIndex((decimal) RangeData.Sticks[1].Data, null);
                if (from == to)
                {
                    int idx = prChart.CurrentSeries.GetIndex(from, CompareMode.Exact);
                    if (idx >= 0)
                    {
                        Charting3.BaseInterval p = prChart.CurrentSeries.CashItem.GetInterval(idx);
                        if (p != null)
                        {
                            RaiseRangeChanged(p.LeftTicks, p.RightTicks);
                            return;
                        }
                    }
                }
            }
            // EnableRangeChangedSend only governs the single-bar widening. With it off, or when no
            // interval is found, the stored ends are raised here, smaller first.
            RaiseRangeChanged(Math.Min(RangeData.Sticks[0].Data, RangeData.Sticks[1].Data), Math.Max(RangeData.Sticks[0].Data, RangeData.Sticks[1].Data));
        }


        #region Protected methods

        protected override void InitializeDateRange()
        {
            // Both sticks start at 0 ticks, which RangeStart reads as DateTime.MinValue and
            // ApplyDefaultRangeIfUnset treats as unset.
            RangeData.Sticks = new List<DateRangeStick>()
                     {
                         new DateRangeStick() { Data = 0 },
                         new DateRangeStick() { Data = 0 }
                     };
        }

        protected override void SetData(int index, double data)
        {
            // The double is truncated to a whole tick count.
            RangeData.Sticks[index].Data = (long) data;
        }

        protected override string GetFormatedData(double data)
        {
            // Only a hovered range shows its dates, in the current culture's short date and time
            // format; otherwise labels read "...".
            if (IsHovered)
            {
                return DateTime.FromBinary((long) data).ToString("g");
            }

            return "...";
        }

        protected override Font ScaleFont()
        {
            return AppHost.AppContext2.GetInstance().FontList.GetDefaultFont();
        }
        #endregion

        protected override bool CheckPeriodLenth(CoordinateConverter pc)
        {
            // The check runs only when both limits are set and a converter is given; with the
            // constructor's -1 values it returns false.
            if (_minPeriodLenth != -1 && _minPeriodBars != -1 && pc != null)
            {
                int fromBar = (int) pc.TimeToBar((decimal) RangeData.Sticks[0].Data);
                int toBar = (int) pc.TimeToBar((decimal) RangeData.Sticks[1].Data);
                long plen = prChart.CurrentSeries.CashItem.Period;

                // Example: bars 10 and 14 with period 60 and _minPeriodLenth 200 give 4*60 = 240 >
                // 200, so the result is true. With period 0, the bar count alone is compared with
                // _minPeriodBars.
                int cnt = Math.Abs(fromBar - toBar);
                return (cnt*plen > _minPeriodLenth || (plen == 0 && cnt > _minPeriodBars));
            }
            else
            {
                return false;
            }
        }


        protected override void CheckZeroBar(ChartWindow window)
        {
            // The cap is the LeftTime of the item at Count - 3 in CashItem.b. With fewer than
            // three items nothing changes; with 10 items, index 7 gives the cap.
            int index = prChart.CurrentSeries.CashItem.b.Count - 3;

            if (index < 0)
                return;

            long time = prChart.CurrentSeries.CashItem.b[index].LeftTime.Ticks;

            for (var i = 0; i < RangeData.Sticks.Count; i++)
            {
                if (RangeData.Sticks[i].Data > time)
                {
                    RangeData.Sticks[i].Data = time;
                }
            }
        }

        #region Fields

        /// <summary>
        /// Defaults to false, which leaves FireOnRangeChanged without the single-bar widening.
        /// </summary>
        public bool EnableRangeChangedSend { get; set; }
        public string Header { get; set; }

        #endregion

        #region Fields the code above uses

        public string Title { get; set; }

        #endregion
    }
}
