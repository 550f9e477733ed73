/*
 * Command that reports whether a chart panel's history has finished loading. It walks Chart,
 * MainPriceRenderer, Series and the series cash item in turn, returns a distinct error message for
 * the first null link, and answers with a boolean status that is the negation of the cash item's
 * Loading flag.
 */
using ClientApi.Parameters;
using ClientApi.api.ResponseModel;
using Core;
using __nb94ddde254fc114687f65694;

namespace Menus.Get
{
    internal class IsHistoryLoadedCommand : Model.Command
    {
        public override string Description => "Allow check load history on chart(Parameters: {\"GUID\":GUID}\")";

        public override System.Collections.Generic.List<string> Aliases => new System.Collections.Generic.List<string>() { "isloaded" };

        public override ApiResponse Execute(string request)
        {
            var param = JsonHelper.Deserialize<PanelsRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid))
                return ApiResponse.UseCorrectParameters;

            if (!(App.PanelGroups.WindowFinder.FindPanel(param.PanelGuid, false) is App.Panels.AdvancedChartPanel2 control))
                return ApiResponse.PanelNotFound;

            if (control.Chart == null)
                return ApiResponse.CreateErrorResponse("Advanced chart is null");

            var renderer = control.Chart.MainPriceRenderer;
            if (renderer is null)
                return ApiResponse.CreateErrorResponse("mainPriceRenderer == null");

            var series = renderer.Series;
            if (series is null)
                return ApiResponse.CreateErrorResponse("series == null");

            var ci = series.GetCashItem();
            if (ci is null)
                return ApiResponse.CreateErrorResponse("CashItem ==  null");


            // So true means loading is finished (Loading is false), and false means the cash item
            // is still loading.
            return ApiResponse.CreateSuccessResponce(new StatusValue<bool>(!ci.Loading));
        }
    }
}
