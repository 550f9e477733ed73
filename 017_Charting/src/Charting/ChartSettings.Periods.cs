using System.Collections.Generic;
using com.TalnoNor.Trading.cash;

namespace Charting
{
    /// <summary>
    /// The periods the chart panel's period box offers and the one it selects: the standard period codes
    /// (ChartPeriods.GetPeriodCodes) as ChartPeriod entries of the selection's data type, and the selection's own
    /// period so; two entries of one period and type are equal, so the box finds the selected one among them.
    /// </summary>
    public partial class ChartSettings
    {
        public List<ChartPeriod> AvailablePeriods
        {
            get
            {
                var dataType = this.CurrentSelection != null ? this.CurrentSelection.ChartDataType : ChartDataType.Default;
                var periods = new List<ChartPeriod>();
                foreach (int code in ChartPeriods.GetPeriodCodes())
                    periods.Add(ToChartPeriod(code, dataType));
                return periods;
            }
        }

        /// <summary>The selection's period as a ChartPeriod (an empty entry without a selection).</summary>
        public ChartPeriod SelectedPeriod =>
            this.CurrentSelection != null ? ToChartPeriod(this.CurrentSelection.Period, this.CurrentSelection.ChartDataType) : new ChartPeriod();

        private static ChartPeriod ToChartPeriod(int period, ChartDataType dataType)
        {
            return new ChartPeriod
            {
                period = period,
                chartDataType = dataType,
                chartIntervalType = ChartPeriod.GetKind(dataType, period)
            };
        }
    }

    public partial class AdvancedChartControl
    {
        /// <summary>The period the chart shows, as its model's period box entry.</summary>
        public ChartPeriod GetSelectedPeriod() => this.ChartModel != null ? this.ChartModel.SelectedPeriod : new ChartPeriod();
    }
}
