/*
 * Date-range selector for the analyzer chart that keeps two sticks, labelled with the chart's axis
 * format and font. SetRange writes both ends and restores the old ones when CheckPeriodLenth
 * reports the new range past the limit held in dateTime. It then raises the range-changed event
 * with whichever values remain.
 */
using System.Collections.Generic;
using System.Drawing;
using AdvancedCharts;
using Charting;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.util;
using StickSide = Charting.SeriesKind;

namespace App.CumulativeCharts
{
	public partial class DateRangeController : DateRangeRenderer
	{
		public DateRangeController(AdvancedChartBase chart, DateRangeSettings settings) : base(chart, settings)
		{
			// The chart must be an AdvancedChartAnalyzer, since the cast throws otherwise; its
			// axis format and font label the sticks.
			advancedChart = (AdvancedChartAnalyzer) chart;
		}

		public override void SetRange(double from, double to, IPeriodLimited pc = null)
		{

			double oldFrom = RangeData.Sticks[0].Data;
			double oldTo = RangeData.Sticks[1].Data;
			RangeData.Sticks[0].Data = from;
			RangeData.Sticks[1].Data = to;
			// True means the range breaks the limit, so the previous ends come back; listeners are
			// notified either way.
			if (CheckPeriodLenth(pc))
			{
				RangeData.Sticks[0].Data = oldFrom;
				RangeData.Sticks[1].Data = oldTo;
			}
			FireOnRangeChanged();
		}

		protected override void FireOnRangeChanged()
		{
			RaiseRangeChanged(RangeData.Sticks[0].Data, RangeData.Sticks[1].Data);
		}

		protected override void InitializeDateRange()
		{
			// Both sticks start at 0, and the rest of the class indexes 0 and 1 directly, so the
			// list must hold two.
			RangeData.Sticks = new List<DateRangeStick>
			{
				new DateRangeStick {Data = 0},
				new DateRangeStick {Data = 0}
			};
		}

		protected override void SetData(int index, double data)
		{
			RangeData.Sticks[index].Data = data;
		}

		protected override string GetFormatedData(double data)
		{
			return data.ToString(advancedChart.GetAxisText());
		}

		protected override Font ScaleFont()
		{
			return advancedChart.GetAxisFont();
		}

		protected override bool CheckPeriodLenth(IPeriodLimited pc)
		{
			// With dateTime at 0 or below there is no limit. Otherwise the stick whose side is
			// rigth is the limit and the other is current. The range fails when the limit is after
			// dateTime or the current stick is before it: with dateTime=100, a right stick at 90
			// and the other at 120 pass, while a right stick at 110 fails.
			if (dateTime > 0)
			{
				DateRangeStick limitDate = RangeData.Sticks[0].Side == StickSide.rigth
					? RangeData.Sticks[0]
					: RangeData.Sticks[1];
				DateRangeStick currentDate = RangeData.Sticks[0].Side == StickSide.rigth
					? RangeData.Sticks[1]
					: RangeData.Sticks[0];
				if (limitDate.Data > dateTime || currentDate.Data < dateTime)
					return true;
				return false;
			}
			return false;
		}

		protected override void CheckZeroBar(ChartWindow window)
		{
		}

		protected override bool DrawName(DateRangeStick stick)
		{
			// Names are drawn only for sticks that have data.
			return !stick.NoData;
		}

        #region Fields

        protected internal AdvancedChartAnalyzer advancedChart;
        protected internal double dateTime;
        public string Title { get; set; }

        #endregion
    }
}
