/*
 * Command that returns all stored template names paired with the chart panel's name. The panel is
 * resolved only to supply that name and to reject unknown GUIDs. The template list itself comes
 * from the shared TemplateStore instance and does not depend on the panel.
 */
using System.Collections.Generic;
using System.Linq;
using ClientApi.Parameters;
using ClientApi.api.ResponseModel;
using __n3008c09e64ffbb286ccb09ac;
using __nb94ddde254fc114687f65694;
using Core;
using TemplateRepository = global::Accounts.TemplateStore;

namespace Menus.TemplatesSection
{
    internal class GetTemplatesCommand : Model.Command
    {
        public override string Description => "Allow get all templates for chart (Parameters: {\"GUID\":\"GUID\"}\"";

        public override List<string> Aliases => new List<string>() { "all" };

        public override ApiResponse Execute(string request)
        {
            var param = JsonHelper.Deserialize<PanelsRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid))
                return ApiResponse.UseCorrectParameters;

            if (!(App.PanelGroups.WindowFinder.FindPanel(param.PanelGuid, false) is App.Panels.AdvancedChartPanel2 control))
                return ApiResponse.PanelNotFound;

            var templates = TemplateRepository.Instance.GetTemplates();
            return ApiResponse.CreateSuccessResponce(new KeyValuePair<string, List<string>>
            (
                control.GetPanelName(),
                templates.Select(t=>t.name).ToList()));
        }
    }
}
