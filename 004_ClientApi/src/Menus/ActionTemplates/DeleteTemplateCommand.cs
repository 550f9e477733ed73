/*
 * Command that deletes a named chart template. It requires both a panel GUID and a template name,
 * resolves the panel, and runs the Delete template command through AnalyseToolService.
 */
using ClientApi.Parameters;
using ClientApi.api.ResponseModel;
using Core;
using System.Collections.Generic;
using App.Routing.Charts;
using __nb94ddde254fc114687f65694;

namespace Menus.ActionTemplates
{
    internal class DeleteTemplateCommand : Model.Command
    {
        public override string Description => "Allows to delete a template (Parameters: {\"GUID\":\"GUID\",\"templateName\":\"NAME\"}\"";

        public override List<string> Aliases => new List<string>() { "delete" };

        public override ApiResponse Execute(string request)
        {
            var param = JsonHelper.Deserialize<TemplateRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid) || string.IsNullOrEmpty(param.TemplateName))
                return ApiResponse.UseCorrectParameters;

            if (!(App.PanelGroups.WindowFinder.FindPanel(param.PanelGuid, false) is App.Panels.AdvancedChartPanel2 control))
                return ApiResponse.PanelNotFound;

            // A false result from the template executor is reported as UseCorrectParameters, not
            // as a separate error, so the caller cannot tell a rejected template command apart
            // from a request with missing fields.
            if (!AnalyseToolService.ExecuteTemplateCommand(com.TalnoNor.Trading.controls.ChartsTemplatesExecutorCommand.Delete, control, param.TemplateName))
                return ApiResponse.UseCorrectParameters;

            return ApiResponse.CreateSuccessResponce(null, null);
        }
    }
}
