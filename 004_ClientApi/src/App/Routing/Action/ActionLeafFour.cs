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
    /// action/scroll: turns the mouse wheel over a control of a panel by mouseWheelDelta (120 a notch, positive away from the user).
    /// </summary>
    class ActionLeafFour : Model.Command {
        public override string Description => "Allow scroll control of panel (Parameters: {\"GUID\":\"panel GUID\",\"controlGUID\":\"GUID\",\"mouseWheelDelta\":value})";

        public override List<string> Aliases => new List<string> { "scroll" };

        public override ApiResponse Execute(string request) {
            var param = JsonHelper.Deserialize<ControlRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid))
                return ApiResponse.UseCorrectParameters;

            IIdentifiedItem element = param.FindElement(out ApiResponse error);
            if (element == null)
                return error;

            if (!param.MouseWheelDelta.HasValue || !(element is System.Windows.Forms.Control))
                return ApiResponse.UseCorrectParameters;
            element.ScrollWheel(param.MouseWheelDelta.Value);
            return ApiResponse.CreateSuccessResponce(null, null);
        }
    }
}
