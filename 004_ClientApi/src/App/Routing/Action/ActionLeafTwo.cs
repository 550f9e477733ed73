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
    /// action/settext: writes the text into a control of a panel (a box, the symbol lookup, a password box).
    /// </summary>
    class ActionLeafTwo : Model.Command {
        public override string Description => "Allow set text of control of panel (Parameters: {\"GUID\":\"panel GUID\",\"controlGUID\":\"GUID\",\"text\":\"text\"})";

        public override List<string> Aliases => new List<string> { "settext" };

        public override ApiResponse Execute(string request) {
            var param = JsonHelper.Deserialize<ControlRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid))
                return ApiResponse.UseCorrectParameters;

            IIdentifiedItem panel = WindowFinder.FindPanel(param.PanelGuid, false);
            if (panel == null)
                return ApiResponse.PanelNotFound;
            IIdentifiedItem element = string.IsNullOrEmpty(param.ControlGuid) ? panel : panel.FindByGuid(param.ControlGuid);
            if (element == null)
                return ApiResponse.CreateErrorResponse("Control not found");

            if (param.Text == null)
                return ApiResponse.UseCorrectParameters;
            if (!element.SetText(param.Text))
                return ApiResponse.CreateErrorResponse("Text isn't set");
            return ApiResponse.CreateSuccessResponce(null, null);
        }
    }
}
