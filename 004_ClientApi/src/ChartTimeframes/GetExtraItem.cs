/*
 * Command that returns the chart timeframes reported by TimeframeProvider as a list of strings,
 * each made by ToString, wrapped in a single-value success response, or an error response when the
 * provider returns null.
 */
using ClientApi.api.ResponseModel;
using System.Collections.Generic;
using System.Linq;

namespace ChartTimeframes
{
    internal class GetExtraItem : Model.Command
    {
        public override string Description => "Allow get timeframes of chart panel (Parameters: {\"GUID\":\"value\"}))";
        public override List<string> Aliases => new List<string>() { "timeframe" };

        public override ApiResponse Execute(string request)
        {
            var timeFrames = TimeframeProvider.GetTimeframes();
            if (timeFrames != null)
                return ApiResponse.CreateSuccessResponce(new SingleValue<List<string>>(timeFrames.Select(x => x.ToString()).ToList()));
            return ApiResponse.CreateErrorResponse("Data weren't got");
        }
    }
}
