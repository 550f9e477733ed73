using System.Collections.Generic;
using System.Windows.Forms;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Core;
using Menus.DrawingTools;

namespace Menus.DrawingToolsSection
{
    /// <summary>
    /// charts/get/drawingtools/all: the drawing tools of a chart panel's toolbar: each tool's tooltip, the one checked
    /// (its name) and the keys (names) and texts of the tools it offers (its drop-down's, else itself); a key is what
    /// charts/set/drawingtools/active takes.
    /// </summary>
    internal class DrawingToolEntry : Model.Command
    {
        public override string Description => "Allow get drawing tools of chart panel (Parameters: {\"GUID\":\"value\"})";

        public override List<string> Aliases => new List<string>() { "all" };

        public override ApiResponse Execute(string request)
        {
            var param = JsonHelper.Deserialize<DrawingToolRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid))
                return ApiResponse.UseCorrectParameters;
            if (!(App.PanelGroups.WindowFinder.FindPanel(param.PanelGuid, false) is App.Panels.AdvancedChartPanel2 control))
                return ApiResponse.PanelNotFound;
            ToolStrip toolbar = control.ToolBarPanel;
            if (toolbar == null || !toolbar.Visible)
                return ApiResponse.CreateErrorResponse("Drawing tools not found");
            var result = new ApiDrawingsToolStrip { GUID = param.PanelGuid, ControlType = toolbar.GetType().Name, Name = toolbar.Name, Text = toolbar.Text, Visible = toolbar.Visible, Enabled = toolbar.Enabled, Tools = new List<ApiDrawingsTool>() };
            JsonHelper.tm(toolbar, delegate
            {
                foreach (ToolStripItem item in toolbar.Items)
                {
                    if (item is ToolStripSeparator || !item.Available)
                        continue;
                    var tool = new ApiDrawingsTool { ToolTip = item.ToolTipText, Values = new List<KeyValuePair<string, string>>() };
                    if (item is ToolStripDropDownItem drop && drop.DropDownItems.Count > 0)
                    {
                        foreach (ToolStripItem inner in drop.DropDownItems)
                        {
                            if (inner is ToolStripSeparator)
                                continue;
                            tool.Values.Add(new KeyValuePair<string, string>(inner.Name, inner.Text));
                            if (inner is ToolStripMenuItem menuItem && menuItem.Checked)
                                tool.CurrentValue = inner.Name;
                        }
                    }
                    else
                    {
                        tool.Values.Add(new KeyValuePair<string, string>(item.Name, item.Text));
                    }
                    if (tool.CurrentValue == null && item is ToolStripButton button && button.Checked)
                        tool.CurrentValue = item.Name;
                    result.Tools.Add(tool);
                }
            });
            return ApiResponse.CreateSuccessResponce(result);
        }
    }
}
