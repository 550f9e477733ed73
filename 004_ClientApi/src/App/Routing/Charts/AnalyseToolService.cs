using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using com.TalnoNor.Trading.controls;

namespace App.Routing.Charts {
    /// <summary>
    /// The analyse tools and the templates of a chart panel, reached the way the program drives
    /// them itself: through the panel's and the template menu's command handlers.
    /// </summary>
    internal static class AnalyseToolService {
        /// <summary>
        /// The items of the panel's analyse tools menu (one for each tool; Checked while the tool
        /// is on the chart).
        /// </summary>
        internal static List<ToolStripMenuItem> GetAnalyseTools(App.Panels.AdvancedChartPanel2 panel) {
            var items = new List<ToolStripMenuItem>();
            JsonHelper.tm(panel, delegate {
                if (panel.AnalyseToolsMenu?.GetToolstripItem() is ToolStripDropDownItem menu)
                    items.AddRange(menu.DropDownItems.OfType<ToolStripMenuItem>());
            });
            return items;
        }

        /// <summary>
        /// Clicks the tool's item (button 0), its settings icon (1) or its additional icon (2).
        /// </summary>
        internal static ApiResponse ClickAnalyseTool(App.Panels.AdvancedChartPanel2 panel, string toolName, int button) {
            if (button < 0 || button > 2)
                return ApiResponse.UseCorrectParameters;
            JsonHelper.tm(panel, () => panel.ProcessCommand(ChartsExecutorTarget.AnalyseTools, button, toolName));
            return ApiResponse.CreateSuccessResponce(null, null);
        }

        /// <summary>
        /// Creates a template from the chart, as the template menu's create item does.
        /// </summary>
        internal static void CreateTemplate(App.Panels.AdvancedChartPanel2 panel) {
            JsonHelper.tm(panel, () => new ChartTemplates.ChartTemplateMenu(panel).ProcessCommand(ChartsTemplatesExecutorCommand.Create));
        }

        /// <summary>
        /// Runs a template command (apply, delete) on the chart with the template of that name;
        /// false when there is no such template.
        /// </summary>
        internal static bool ExecuteTemplateCommand(ChartsTemplatesExecutorCommand command, App.Panels.AdvancedChartPanel2 panel, string templateName) {
            var template = Accounts.TemplateStore.Instance.Templates.FirstOrDefault(t => t.name == templateName);
            if (template == null)
                return false;
            JsonHelper.tm(panel, () => new ChartTemplates.ChartTemplateMenu(panel).ProcessCommand(command, template));
            return true;
        }
    }
}
