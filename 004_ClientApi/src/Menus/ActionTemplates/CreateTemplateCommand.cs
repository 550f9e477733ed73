/*
 * Command that asks AnalyseToolService to create a template for the chart panel named by the
 * request GUID. It returns UseCorrectParameters for a missing GUID and PanelNotFound when the GUID
 * does not resolve to an AdvancedChartPanel2.
 */
using System.Collections.Generic;
using ClientApi.Parameters;
using ClientApi.api.ResponseModel;
using App.Routing.Charts;
using __nb94ddde254fc114687f65694;
using Core;

namespace Menus.ActionTemplates
{
    internal class CreateTemplateCommand : Model.Command
    {
        public override string Description => "Allows to create a templates (Parameters: {\"GUID\":\"GUID\"}\"";

        public override List<string> Aliases => new List<string>() { "create" };

        public override ApiResponse Execute(string request)
        {
            var param = JsonHelper.Deserialize<PanelsRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid))
                return ApiResponse.UseCorrectParameters;

            if (!(App.PanelGroups.WindowFinder.FindPanel(param.PanelGuid, false) is App.Panels.AdvancedChartPanel2 control))
                return ApiResponse.PanelNotFound;

            AnalyseToolService.CreateTemplate(control);
            // The result of the service call is not inspected, so any outcome short of an
            // exception reports success with no payload.
            return ApiResponse.CreateSuccessResponce(null);
        }
    }
}
