/*
 * Command that makes a named template the active one on a chart panel. When both the panel GUID
 * and the template name are present and the panel resolves, it runs the SetActive template command
 * through AnalyseToolService.
 */
using ClientApi.Parameters;
using ClientApi.api.ResponseModel;
using Core;
using System.Collections.Generic;
using App.Routing.Charts;
using __nb94ddde254fc114687f65694;

namespace Menus.Templates
{
    internal class SetActiveTemplateCommand : Model.Command
    {
        public override string Description => "Allows to set active template for chart (Parameters: {\"GUID\":\"GUID\",\"templateName\":\"NAME\"}\"";

        public override List<string> Aliases => new List<string>() { "active" };

        public override ApiResponse Execute(string request)
        {
            var param = JsonHelper.Deserialize<TemplateRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid) || string.IsNullOrEmpty(param.TemplateName))
                return ApiResponse.UseCorrectParameters;

            if (!(App.PanelGroups.WindowFinder.FindPanel(param.PanelGuid, false) is App.Panels.AdvancedChartPanel2 control))
                return ApiResponse.PanelNotFound;

            // A false result from the executor is returned as UseCorrectParameters, the same code
            // used for missing request fields.
            if (!AnalyseToolService.ExecuteTemplateCommand(com.TalnoNor.Trading.controls.ChartsTemplatesExecutorCommand.SetActive, control, param.TemplateName))
                return ApiResponse.UseCorrectParameters;

            return ApiResponse.CreateSuccessResponce(null, null);
        }
    }
}
