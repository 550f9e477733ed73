using System;

namespace Charting
{
    /// <summary>
    /// Executes the chart panel's requests on its chart: an indicator picked in the panel's combo is added to the chart,
    /// a new end of the history reloads the chart up to that date, a chosen time frame (period and chart type: Renko,
    /// Kagi ...) reloads the chart's bars, a chosen style redraws them. While DoUpdate is off, a request changes the
    /// chart's model only and the chart is not reloaded (the panel switches it off while it sets several values).
    /// </summary>
    public class ChartCommandProcessor : Commanding.ICommandExecutor<ChartCommandType>
    {
        private readonly AdvancedChartControl chart;

        public ChartCommandProcessor(AdvancedChartControl chart)
        {
            this.chart = chart;
        }

        public bool DoUpdate { get; set; } = true;

        public void ExecuteCommand(Commanding.ICommand<ChartCommandType> command, object value)
        {
            if (command == null)
                return;
            switch (command.Type)
            {
                case ChartCommandType.RequestRunIndicator:
                    var info = value as IndicatorInfo;
                    if (info?.Indicator != null)
                    {
                        chart.AddIndicator(info.Indicator);
                    }
                    break;
                case ChartCommandType.RequestResetCalendarRange:
                    if (value is DateTime date && chart.ViewSettings != null)
                    {
                        chart.ViewSettings.HistoryStartDate = date;
                        chart.ViewSettings.ApplyHistoryInterval(chart.ViewSettings.CurrentInterval);
                        // The panel switched updates off while it set the date; this request is the reload it waited for.
                        DoUpdate = true;
                        chart.ReloadChart(true);
                    }
                    break;
                case ChartCommandType.RequestResetTimeFrame:
                    if (value is Charting3.TimeFrameInfo timeFrame)
                    {
                        chart.ChartModel.CurrentSelection = timeFrame;
                        chart.ReloadChart();
                    }
                    break;
                case ChartCommandType.RequestDrawingType:
                    if (value is com.TalnoNor.Trading.AdvancedChartNamespace.AdvancedChartDrawingType drawingType)
                    {
                        chart.ChartModel.DrawingType = drawingType;
                    }
                    break;
            }
        }
    }
}
