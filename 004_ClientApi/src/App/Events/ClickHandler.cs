using System.Collections.Generic;
using System.Windows.Forms;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Model;

namespace App.Events
{
    /// <summary>
    /// mainwindow/click/menu: clicks a point of the main window's menus (menuName: the main menu, a Menu name; menuPoint:
    /// the item's name or text).
    /// </summary>
    internal class ClickHandler : Command
    {
        public override string Description => "Allow click a point of the main window's menu (Parameters: {\"menuName\":\"value\", \"menuPoint\":\"value\"})";

        public override List<string> Aliases => new List<string>() { "menu" };

        public override ApiResponse Execute(string request)
        {
            Core.MainWindowRequest parameters = JsonHelper.Deserialize<Core.MainWindowRequest>(request);
            if (parameters == null || string.IsNullOrEmpty(parameters.MenuPoint))
                return ApiResponse.UseCorrectParameters;
            Form window = Windows.MainWindowFinder.GetMainWindow();
            if (window == null)
                return ApiResponse.CreateErrorResponse("Main window not found");
            ToolStripItem item = Windows.MainWindowFinder.FindMenuItem(window, parameters.MenuName, parameters.MenuPoint);
            if (item == null)
                return ApiResponse.CreateErrorResponse("Menu point " + parameters.MenuPoint + " not found");
            string result = null;
            JsonHelper.tm(window, delegate
            {
                if (!item.Enabled)
                {
                    result = "Menu point " + parameters.MenuPoint + " is disabled";
                    return;
                }
                item.PerformClick();
            });
            return result == null ? ApiResponse.CreateSuccessResponce(new SingleValue<bool>(true)) : ApiResponse.CreateErrorResponse(result);
        }
    }
}
