/*
 * Command that returns every bar of a chart panel's cash item as a list of ChartBar records. Each
 * record holds a panel label, formatted left and right times, raw tick values, open, low, high and
 * close prices, and optional volume and tick count. The whole body runs inside a try block, and
 * any exception is logged through JsonHelper.tp and becomes the generic 'Data weren't got' error.
 */
using ClientApi.Parameters;
using ClientApi.api.ResponseModel;
using com.TalnoNor.Trading.cash;
using Core;
using __nb94ddde254fc114687f65694;

namespace Menus.Get
{
    internal class GetChartBarsCommand : Model.Command
    {
        public override string Description => "Allow get data from opened chart (Parameters: {\"GUID\":GUID}";

        public override System.Collections.Generic.List<string> Aliases => new System.Collections.Generic.List<string>() { "bars" };

        public override ApiResponse Execute(string request)
        {
            try
            {
                var param = JsonHelper.Deserialize<PanelsRequest>(request);
                if (param == null || string.IsNullOrEmpty(param.PanelGuid))
                    return ApiResponse.UseCorrectParameters;

                if (!(App.PanelGroups.WindowFinder.FindPanel(param.PanelGuid, false) is App.Panels.AdvancedChartPanel2 control))
                    return ApiResponse.PanelNotFound;

                var result = new System.Collections.Generic.List<object>();
                var inst = control.getInstrument();
                var ci = control.Chart.GetCashItem();
                if (ci is null)
                    return ApiResponse.CreateErrorResponse("Cant't find ci (Cash Item)");

                try
                {
                    ci.GetType().ToString();
                }
                catch
                {
                    return ApiResponse.CreateErrorResponse("Data weren't got");
                }

                // Index i runs up to the cash item's Count. Each bar reads its times and ticks
                // through ci.b[i] and its prices through the ci[i, PriceType] indexer, so both
                // must hold at least Count entries.
                for (int i = 0; i < ci.Count; ++i)
                {
                    ci.GetVolumeAndTicks(i, out double? v, out long? t);
                    // The first field joins PanelHeader and the instrument's DisplayName with a
                    // space; with no instrument it is the header followed by a trailing space.
                    // Times use the pattern dd.MM.yyyy H:mm:ss.fff, which gives a 24-hour hour
                    // that is not zero-padded and milliseconds.
                    result.Add(new ChartBar<string, string, string, long, long, double, double, double, double, double?, long?>
                    (
                            control.PanelHeader + " " + ((object)inst != null ? inst.DisplayName : ""),
                            ci.b[i].LeftTime.ToString("dd.MM.yyyy H:mm:ss.fff"),
                            ci.b[i].RightTime.ToString("dd.MM.yyyy H:mm:ss.fff"),
                            ci.b[i].LeftTicks,
                            ci.b[i].RightTicks,
                            ci[i, PriceType.Open],
                            ci[i, PriceType.Low],
                            ci[i, PriceType.High],
                            ci[i, PriceType.Close],
                            v, t
                    )
                    );
                }
                return ApiResponse.CreateSuccessResponce(result);
            }
            catch (System.Exception ex)
            {
                JsonHelper.tp("Error::GetChartBars::" + ex);
            }

            return ApiResponse.CreateErrorResponse("Data weren't got");
        }
    }
}
