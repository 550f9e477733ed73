/*
 * Command that lists the analyse tools of a chart panel as Text/Checked pairs. After the request
 * and panel checks it walks the menu items from AnalyseToolService and keeps only those whose
 * Available flag is set, in the order the service returns them.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ClientApi.Parameters;
using ClientApi.api.ResponseModel;
using App.Routing.Charts;
using __nb94ddde254fc114687f65694;
using Core;

namespace Menus.AnalyseTools
{
    internal class GetAnalyseToolsCommand : Model.Command
    {
        public override string Description => "Allow get all analyse tools for chart (Parameters: {\"GUID\":\"GUID\"}\"";

        public override System.Collections.Generic.List<string> Aliases => new System.Collections.Generic.List<string>() { "all" };

        public override ApiResponse Execute(string request)
        {
            var param = JsonHelper.Deserialize<PanelsRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid))
                return ApiResponse.UseCorrectParameters;

            if (!(App.PanelGroups.WindowFinder.FindPanel(param.PanelGuid, false) is App.Panels.AdvancedChartPanel2 control))
                return ApiResponse.PanelNotFound;

            List<ApiAnalyseTool> result = new List<ApiAnalyseTool>();
            foreach (ToolStripMenuItem item in AnalyseToolService.GetAnalyseTools(control))
            {
                // Available, unlike Visible, does not depend on whether the menu is currently
                // shown, so the list is the same whether or not the menu is open.
                if (item.Available)
                {
                    result.Add(new ApiAnalyseTool()
                    {
                        Text = item.Text,
                        Checked = item.Checked
                    });
                }
            }

            return ApiResponse.CreateSuccessResponce(result);
        }
    }
}
