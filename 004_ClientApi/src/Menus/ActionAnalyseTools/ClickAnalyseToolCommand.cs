/*
 * Command that clicks a named analyse tool on a chart panel. It deserializes the request, resolves
 * the panel by GUID, checks that an available tool with exactly that text exists, then passes the
 * click to AnalyseToolService and returns that service's response unchanged.
 */
using ClientApi.Parameters;
using ClientApi.api.ResponseModel;
using Core;
using System.Collections.Generic;
using System.Linq;
using App.Routing.Charts;
using __nb94ddde254fc114687f65694;

namespace Menus.ActionAnalyseTools
{
    internal class ClickAnalyseToolCommand : Model.Command
    {
        public override string Description => "Allows to click on analyse tool (Parameters: {\"GUID\":\"GUID\",\"toolName\":\"name\",\"button(optional,default=0)\":\"button\"(item=0,settings=1,additional=2)}\"";
        public override List<string> Aliases => new List<string>() { "click" };

        public override ApiResponse Execute(string request)
        {
            var param = JsonHelper.Deserialize<AnalyseToolClickRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid))
                return ApiResponse.UseCorrectParameters;

            var control = App.PanelGroups.WindowFinder.FindPanel(param.PanelGuid, false) as App.Panels.AdvancedChartPanel2;
            if (control is null)
                return ApiResponse.PanelNotFound;

            // The lookup matches Text by exact, case-sensitive string equality and skips tools
            // whose Available flag is false, so a tool that is present but unavailable reports
            // AnalyseToolNotFound.
            var mi = AnalyseToolService.GetAnalyseTools(control).FirstOrDefault(t => t.Available && t.Text == param.ToolName);
            if (mi is null)
                return ApiResponse.AnalyseToolNotFound;

            return AnalyseToolService.ClickAnalyseTool(control, param.ToolName, param.Button);
        }
    }
}
