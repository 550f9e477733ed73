using System.Collections.Generic;
using App.Commands;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Core;
using Model;

namespace App.Routing.Set
{
    /// <summary>
    /// charts/set/timeframe: sets a chart panel's time frame (chart type and period, ChartFactory), as the panel's own
    /// time-frame buttons do (the chart's DAILY_INTERVAL action).
    /// </summary>
    internal class SetTimeFrameCommand : Command
    {
        public override string Description => "Allow set timeframe of chart panel (Parameters: {\"GUID\":\"value\", \"timeFrame\":{\"type\":\"time\", \"periodKind\":2, \"value\":5}})";

        public override List<string> Aliases => new List<string>() { "timeframe" };

        public override ApiResponse Execute(string request)
        {
            TimeFrameRequest param = JsonHelper.Deserialize<TimeFrameRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid) || param.TimeFrame == null)
                return ApiResponse.UseCorrectParameters;
            if (!(App.PanelGroups.WindowFinder.FindPanel(param.PanelGuid, false) is App.Panels.AdvancedChartPanel2 panel))
                return ApiResponse.PanelNotFound;
            Parties.TimeFrame timeFrame = ChartFactory.CreateChart(param.TimeFrame);
            if (timeFrame == null)
                return ApiResponse.UseCorrectParameters;
            // The chart's action answers whether a tool mode changed, not whether the time frame did: the chart's
            // time frame afterwards tells.
            Charting3.TimeFrameInfo shown = null;
            JsonHelper.tm(panel, delegate
            {
                panel.chartControl.ActionProcessor.ProcessAdvancedChartAction(
                    global::Charting.ChartAction.Create(global::Charting.ChartActionType.DAILY_INTERVAL, timeFrame, true), false);
                shown = panel.chartControl.CurrentTimeFrame;
            });
            bool done = shown != null && shown.Period == timeFrame.Period;
            return done ? ApiResponse.CreateSuccessResponce(null, null) : ApiResponse.CreateErrorResponse("The chart didn't take the time frame");
        }
    }
}
