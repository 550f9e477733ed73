using System;

namespace Charting
{
    /// <summary>
    /// The end of the chart's history and its depth, as the chart panel's date button sets them: the date (the chart
    /// model's HistoryStartDate, the base the history is counted back from), the depth (the model's CurrentInterval)
    /// and whether the history ends at the latest bars or at a picked date.
    /// </summary>
    public class ChartTimeFrameSelection
    {
        private readonly AdvancedChartControl chart;

        public ChartTimeFrameSelection(AdvancedChartControl chart)
        {
            this.chart = chart;
        }

        public TimeFrameMode Mode { get; set; } = TimeFrameMode.LastCandles;

        public void setLastDate(DateTime date)
        {
            var model = chart.ViewSettings;
            if (model != null)
            {
                model.HistoryStartDate = date;
            }
        }

        public DateTime GetDate()
        {
            var model = chart.ViewSettings;
            return model != null ? model.HistoryStartDate : DateTime.Now;
        }

        public void SetInterval(ChartStyles.ChartScale interval)
        {
            var model = chart.ViewSettings;
            if (model != null && interval != null)
            {
                model.CurrentInterval = interval;
            }
        }
    }
}
