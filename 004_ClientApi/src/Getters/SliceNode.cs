using System.Collections.Generic;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Core;
using Heatmaps;
using Model;

namespace Getters
{
    /// <summary>
    /// heatmap/get/interval: one interval of a heatmap's gradation scale (itemIndex, 0 = first).
    /// </summary>
    internal class SliceNode : Command
    {
        public override string Description => "Allow get one interval of a heatmap gradation scale (Parameters: {\"mapGuid\":\"value\", \"itemIndex\":0})";

        public override List<string> Aliases => new List<string>() { "interval" };

        public override ApiResponse Execute(string request)
        {
            HeatmapRequest param = JsonHelper.Deserialize<HeatmapRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.MapGuid) || !param.ItemIndex.HasValue)
                return ApiResponse.UseCorrectParameters;
            var scale = HeatmapScales.Find(param.MapGuid);
            if (scale == null)
                return ApiResponse.CreateErrorResponse("Heatmap not found");
            var intervals = HeatmapScales.Intervals(scale);
            int index = param.ItemIndex.Value;
            if (index < 0 || index >= intervals.Count)
                return ApiResponse.CreateErrorResponse("Interval not found");
            return ApiResponse.CreateSuccessResponce(HeatmapScales.Describe(intervals[index], index));
        }
    }
}
