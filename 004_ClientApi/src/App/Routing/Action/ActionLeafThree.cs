using System;
using System.Collections.Generic;
using App.Commands;
using App.PanelGroups;
using App.Shared;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Core;
using Interop;

namespace App.Routing.Action {
    /// <summary>
    /// action/select: selects an item of a list or a tab of a panel by its name (itemName) or its position (itemIndex).
    /// </summary>
    class ActionLeafThree : Model.Command {
        public override string Description => "Allow select item of combobox or tab strip of panel (Parameters: {\"GUID\":\"panel GUID\",\"controlGUID\":\"GUID\",\"itemName\":\"name\" or \"itemIndex\":value})";

        public override List<string> Aliases => new List<string> { "select" };

        public override ApiResponse Execute(string request) {
            var param = JsonHelper.Deserialize<ControlRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid))
                return ApiResponse.UseCorrectParameters;

            IIdentifiedItem element = param.FindElement(out ApiResponse error);
            if (element == null)
                return error;

            bool selected;
            if (!string.IsNullOrEmpty(param.ItemName))
                selected = element.SelectItemByName(param.ItemName);
            else if (param.ItemIndex.HasValue)
                selected = element.SelectItemByIndex(param.ItemIndex.Value);
            else
                return ApiResponse.UseCorrectParameters;
            if (!selected)
                return ApiResponse.CreateErrorResponse("Item isn't selected");
            return ApiResponse.CreateSuccessResponce(null, null);
        }
    }
}
