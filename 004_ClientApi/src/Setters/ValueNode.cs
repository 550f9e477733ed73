using System.Collections.Generic;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using com.TalnoNor.Trading.controls;
using Core;
using Heatmaps;
using Model;

namespace Setters
{
    /// <summary>
    /// heatmap/set/interval: selects or unselects one interval of a heatmap's gradation scale (itemIndex), as a
    /// click on it does (the scale's ApplySelection); answers the interval as it is then.
    /// </summary>
    internal class ValueNode : Command
    {
        public override string Description => "Allow toggle the selection of an interval of a heatmap gradation scale (Parameters: {\"mapGuid\":\"value\", \"itemIndex\":0})";

        public override List<string> Aliases => new List<string>() { "interval" };

        public override ApiResponse Execute(string request)
        {
            HeatmapRequest param = JsonHelper.Deserialize<HeatmapRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.MapGuid) || !param.ItemIndex.HasValue)
                return ApiResponse.UseCorrectParameters;
            var scale = HeatmapScales.Find(param.MapGuid);
            if (scale == null)
                return ApiResponse.CreateErrorResponse("Heatmap not found");
            int index = param.ItemIndex.Value;
            var intervals = HeatmapScales.Intervals(scale);
            if (index < 0 || index >= intervals.Count)
                return ApiResponse.CreateErrorResponse("Interval not found");
            JsonHelper.tm(scale, () => scale.ProcessCommand(HeatMapGradationScaleExecutorCommand.ApplySelection, index));
            return ApiResponse.CreateSuccessResponce(HeatmapScales.Describe(intervals[index], index));
        }
    }
}
