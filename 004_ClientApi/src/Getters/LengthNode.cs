using System.Collections.Generic;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Core;
using Heatmaps;
using Model;

namespace Getters
{
    /// <summary>
    /// heatmap/get/count: how many intervals a heatmap's gradation scale has.
    /// </summary>
    internal class LengthNode : Command
    {
        public override string Description => "Allow get the number of intervals of a heatmap gradation scale (Parameters: {\"mapGuid\":\"value\"})";

        public override List<string> Aliases => new List<string>() { "count" };

        public override ApiResponse Execute(string request)
        {
            HeatmapRequest param = JsonHelper.Deserialize<HeatmapRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.MapGuid))
                return ApiResponse.UseCorrectParameters;
            var scale = HeatmapScales.Find(param.MapGuid);
            if (scale == null)
                return ApiResponse.CreateErrorResponse("Heatmap not found");
            return ApiResponse.CreateSuccessResponce(new SingleValue<int>(HeatmapScales.Intervals(scale).Count));
        }
    }
}
