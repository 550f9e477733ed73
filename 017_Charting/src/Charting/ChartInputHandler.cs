using System;

namespace Charting
{
    /// <summary>
    /// The zoom buttons' commands on a series chart (the performance charts): plus and minus zoom
    /// the chart's window in and out, each enabled while the window can zoom that way, and the view
    /// is kept within the series afterwards.
    /// </summary>
    public class ChartInputHandler : IAdvancedChartActions
    {
        private readonly global::ChartControl chart;

        public ChartInputHandler(global::ChartControl chart)
        {
            this.chart = chart;
        }

        public event EventHandler StateChanged;

        public ChartActionState GetAdvancedChartActionState(ChartAction action)
        {
            ChartActionState state = new ChartActionState();
            ChartActionArgs args = action.Details as ChartActionArgs;
            if (action.ActionType == Charting.ChartActionType.Zoom && args != null)
            {
                state.IsEnabled = args.Direction == ChartDragDirection.Plus ? chart.MainWindow.CanZoomIn
                    : args.Direction == ChartDragDirection.Minus && chart.MainWindow.CanZoomOut;
            }
            return state;
        }

        public bool ProcessAdvancedChartAction(ChartAction action, bool recursive = false)
        {
            ChartActionArgs args = action.Details as ChartActionArgs;
            if (action.ActionType != Charting.ChartActionType.Zoom || args == null || !GetAdvancedChartActionState(action).IsEnabled)
                return false;
            if (args.Direction == ChartDragDirection.Plus)
                chart.MainWindow.ZoomIn();
            else
                chart.MainWindow.ZoomOut();
            chart.CheckAndSeti1(chart.MainWindow.LastBar);
            StateChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public void Dispose()
        {
        }
    }
}
