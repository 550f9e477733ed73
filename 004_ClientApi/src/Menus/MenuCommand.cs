using System;
using System.Collections.Generic;
using App.Commands;
using App.PanelGroups;
using App.Shared;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Core;
using Model;
using Menu = ClientApi.executors.mainForm.Menu;

namespace Menus
{
    /// <summary>
    /// panels/action/menu/click: clicks a point of a panel's menu, found by its command id or its
    /// text.
    /// </summary>
    class MenuCommand : Command
    {
        public override string Description => "Allow click on menu point of panel (Parameters: {\"GUID\":\"panel GUID\",\"menuName\":\"menu\"(optional),\"menuPoint\":\"command id or text\"})";

        public override List<string> Aliases => new List<string>() { "click" };

        public override ApiResponse Execute(string request)
        {
            var param = JsonHelper.Deserialize<MenuRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid) || string.IsNullOrEmpty(param.MenuPoint))
                return ApiResponse.UseCorrectParameters;

            Menu menu = Menu.Empty;
            if (!string.IsNullOrEmpty(param.MenuName) && !Enum.TryParse(param.MenuName, true, out menu))
                return ApiResponse.UseCorrectParameters;

            IIdentifiedItem panel = WindowFinder.FindPanel(param.PanelGuid, false);
            if (panel == null)
                return ApiResponse.PanelNotFound;

            string error = panel.ExecuteMenuCommand(menu, param.MenuPoint);
            if (!string.IsNullOrEmpty(error))
                return ApiResponse.CreateErrorResponse(error);
            return ApiResponse.CreateSuccessResponce(null, null);
        }
    }
}
