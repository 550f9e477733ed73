/*
 * Command that returns the per-bar values of one indicator on a chart panel. It finds the
 * indicator renderer whose Guid equals the request's indicator GUID. When that indicator is a
 * ScriptIndicator with a parent series, it emits one IndicatorBar per parent bar, holding
 * formatted open and close times, the raw time values and one LineValue per indicator line.
 */
using System;
using ClientApi.Parameters;
using ClientApi.api.ResponseModel;
using Core;
using System.Linq;
using System.Collections.Generic;
using __n3008c09e64ffbb286ccb09ac;
using __n7e0fa4a557af8addfd02e6a5;
using __nb94ddde254fc114687f65694;
using IndicatorInstance = Indicators.ScriptIndicator;

namespace Menus.Indicators
{
    internal class GetIndicatorDataCommand : Model.Command
    {
        public override string Description => "Allow get all data from indicator on chart (Parameters: {\"GUID\":\"GUID\", \"indicatorGUID\":\"GUID\"}\"";

        public override System.Collections.Generic.List<string> Aliases => new System.Collections.Generic.List<string>() { "bars" };

        public override ApiResponse Execute(string request)
        {
            var param = JsonHelper.Deserialize<IndicatorRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid) || string.IsNullOrEmpty(param.IndicatorGuid))
                return ApiResponse.UseCorrectParameters;

            if (!(App.PanelGroups.WindowFinder.FindPanel(param.PanelGuid, false) is App.Panels.AdvancedChartPanel2 control))
                return ApiResponse.PanelNotFound;

            var indicator = control.Chart.GetIndicatorRenderers().FirstOrDefault(renderer => renderer.Guid == param.IndicatorGuid);
            if (indicator is null)
                return ApiResponse.IndicatorNotFound;

            var result = new System.Collections.Generic.List<object>();

            // Any other indicator type, or a null Parent, yields a success response with an empty
            // list rather than an error.
            if (indicator.Indicator is IndicatorInstance instance && instance.Parent != null)
                for (int i = 0; i < instance.Parent.Count; ++i)
                {
                    // Open and close times come back as longs that DateTime.FromBinary decodes,
                    // and the same raw longs are also returned next to the formatted strings.
                    var openTime = instance.Parent.GetOpenTime(i);
                    var closeTime = instance.Parent.GetCloseTime(i);
                    var l = new List<object>();
                    // Line j pairs LineNames[j] with Data[j][i], formatted through PriceFormatter
                    // with 5 as its second argument. LineNames needs at least Data.Length entries
                    // and each Data[j] at least Parent.Count entries.
                    for (int j = 0; j < instance.Data.Length; ++j)
                        l.Add(new LineValue<string, string>(instance.LineNames[j], TradeHistory.PriceFormatter.FormatPrice(instance.Data[j][i], 5)));
                    result.Add(new IndicatorBar<string, string, long, long, System.Collections.Generic.List<object>>
                        (
                            DateTime.FromBinary(openTime).ToString("dd.MM.yyyy H:mm:ss.fff"),
                            DateTime.FromBinary(closeTime).ToString("dd.MM.yyyy H:mm:ss.fff"),
                            openTime,
                            closeTime,
                            l
                        ));
                }
            return ApiResponse.CreateSuccessResponce(result);
        }
    }
}
