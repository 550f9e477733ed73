/*
 * Command that activates a drawing tool on a chart panel by its key. It requires a panel GUID and
 * a tool key, resolves the panel, checks that its tool bar panel exists and is visible, then lets
 * JsonHelper.SelectDrawingTool pick the tool.
 */
using ClientApi.api.ResponseModel;
using System.Collections.Generic;
using ClientApi.Parameters;
using Core;
using __nb94ddde254fc114687f65694;

namespace Menus.DrawingTools
{
    class SetDrawingToolCommand : Model.Command
    {
        public override string Description => "Allow set drawing tool in chart panel (Parameters: {\"GUID\":value,\"key\":\"tool key\"(from charts/get/drawingtools/all)\"}))";
        public override List<string> Aliases => new List<string>() { "active" };

        public override ApiResponse Execute(string request)
        {
            var param = JsonHelper.Deserialize<DrawingToolRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid) || string.IsNullOrEmpty(param.ToolKey))
                return ApiResponse.UseCorrectParameters;

            if (!(App.PanelGroups.WindowFinder.FindPanel(param.PanelGuid, false) is App.Panels.AdvancedChartPanel2 control))
                return ApiResponse.PanelNotFound;

            var custom = control.ToolBarPanel;
            if (custom is null || !custom.Visible)
                return ApiResponse.CreateErrorResponse("Drawing tools not found");

            // A false result from SelectDrawingTool yields an error response with a null message,
            // which differs from the 'Drawing tools not found' error returned for a missing or
            // hidden tool bar.
            if (!JsonHelper.SelectDrawingTool(custom, param.ToolKey))
                return ApiResponse.CreateErrorResponse(null);

            return ApiResponse.CreateSuccessResponce(null, null);
        }
    }
}
