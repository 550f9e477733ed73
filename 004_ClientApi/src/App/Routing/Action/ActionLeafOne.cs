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
    /// action/click: clicks a control of a panel (the panel itself without controlGUID) with the mouse button (Left, Right, Middle; Left when not sent), clickNumber times (once when not sent), at the point x, y of the control (its centre when not sent).
    /// </summary>
    class ActionLeafOne : Model.Command {
        public override string Description => "Allow click on control of panel (Parameters: {\"GUID\":\"panel GUID\",\"controlGUID\":\"GUID\"(optional),\"mouseButton\":\"Left|Right|Middle\"(optional),\"clickNumber\":value(optional),\"x\":value(optional),\"y\":value(optional)})";

        public override List<string> Aliases => new List<string> { "click" };

        public override ApiResponse Execute(string request) {
            var param = JsonHelper.Deserialize<ControlRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid))
                return ApiResponse.UseCorrectParameters;

            IIdentifiedItem element = param.FindElement(out ApiResponse error);
            if (element == null)
                return error;

            InputSimulator.MouseButton button = InputSimulator.MouseButton.Left;
            if (!string.IsNullOrEmpty(param.MouseButton) && !Enum.TryParse(param.MouseButton, true, out button))
                return ApiResponse.UseCorrectParameters;
            System.Drawing.Point? point = null;
            if (param.X.HasValue && param.Y.HasValue)
                point = new System.Drawing.Point(param.X.Value, param.Y.Value);

            // A Windows Forms control is clicked by the input simulator itself: the helper for any
            // element names WPF types, which the runtime must load before it runs the helper.
            if (element is System.Windows.Forms.Control control)
                InputSimulator.aai(control, point, button, param.ClickNumber ?? 1);
            else
                ClickElement(element, point, button, param.ClickNumber ?? 1);
            return ApiResponse.CreateSuccessResponce(null, null);
        }

        private static void ClickElement(IIdentifiedItem element, System.Drawing.Point? point, InputSimulator.MouseButton button, int clickNumber) {
            element.SimulateMouseClick(point, button, clickNumber);
        }
    }
}
