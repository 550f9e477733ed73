/*
 * Command that lists the indicators on a chart panel as name/GUID pairs, after the request and
 * panel checks, in the order the chart returns its indicator renderers.
 */
using ClientApi.Parameters;
using ClientApi.api.ResponseModel;
using Core;
using __n7e0fa4a557af8addfd02e6a5;
using __nb94ddde254fc114687f65694;
using IndicatorInstance = Indicators.ScriptIndicator;

namespace Menus.Indicators
{
    internal class GetIndicatorsCommand : Model.Command
    {
        public override string Description => "Allow get all indicators on chart (Parameters: {\"GUID\":GUID}";

        public override System.Collections.Generic.List<string> Aliases => new System.Collections.Generic.List<string>() { "all" };

        public override ApiResponse Execute(string request)
        {
            var param = JsonHelper.Deserialize<PanelsRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid))
                return ApiResponse.UseCorrectParameters;

            if (!(App.PanelGroups.WindowFinder.FindPanel(param.PanelGuid, false) is App.Panels.AdvancedChartPanel2 control))
                return ApiResponse.PanelNotFound;


            var result = new System.Collections.Generic.List<object>();
            // A chart with no indicator renderers gives a success response with an empty list.
            foreach (var i in control.Chart.GetIndicatorRenderers())
            {
                // ScriptIndicator instances report their FullName, while every other indicator
                // falls back to its Name, so the list can mix both kinds of label.
                var name = i.Indicator is IndicatorInstance r ? r.FullName : i.Indicator.Name;
                var guid = i.Guid;
                result.Add(new NamedItem<string, string>(name, guid));
            }
            return ApiResponse.CreateSuccessResponce(result);
        }
    }
}
