using System.Collections.Generic;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Core;
using Heatmaps;
using Model;

namespace Getters
{
    /// <summary>
    /// heatmap/get/intervals: every interval of a heatmap's gradation scale (text, bounds, selected), in the
    /// scale's order.
    /// </summary>
    internal class FieldNode : Command
    {
        public override string Description => "Allow get the intervals of a heatmap gradation scale (Parameters: {\"mapGuid\":\"value\"})";

        public override List<string> Aliases => new List<string>() { "intervals" };

        public override ApiResponse Execute(string request)
        {
            HeatmapRequest param = JsonHelper.Deserialize<HeatmapRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.MapGuid))
                return ApiResponse.UseCorrectParameters;
            var scale = HeatmapScales.Find(param.MapGuid);
            if (scale == null)
                return ApiResponse.CreateErrorResponse("Heatmap not found");
            var intervals = HeatmapScales.Intervals(scale);
            var result = new List<object>();
            for (int i = 0; i < intervals.Count; i++)
                result.Add(HeatmapScales.Describe(intervals[i], i));
            return ApiResponse.CreateSuccessResponce(result);
        }
    }
}
