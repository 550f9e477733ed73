using System.Collections.Generic;
using App.Commands;
using App.PanelGroups;
using App.Shared;
using ClientApi.api;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Core;

namespace App.Routing.Get {
    /// <summary>
    /// get/control: one control of a panel (the panel itself without controlGUID) as the client
    /// sees it: type, name, text, tooltip, state, GUID.
    /// </summary>
    class GetLeaf : Model.Command {
        public override string Description => "Allow get control of panel (Parameters: {\"GUID\":\"panel GUID\",\"controlGUID\":\"GUID\"(optional)})";

        public override List<string> Aliases => new List<string> { "control" };

        public override ApiResponse Execute(string request) {
            var param = JsonHelper.Deserialize<ControlRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid))
                return ApiResponse.UseCorrectParameters;

            IIdentifiedItem element = param.FindElement(out ApiResponse error);
            if (element == null)
                return error;

            ApiControl control = element is System.Windows.Forms.Control c ? c.CreateApiControl() : FromElement(element);
            if (control == null)
                return ApiResponse.CreateErrorResponse("Control isn't described");
            return ApiResponse.CreateSuccessResponce(control);
        }

        private static ApiControl FromElement(IIdentifiedItem element) {
            return element is System.Windows.FrameworkElement f ? f.CreateApiControl() : null;
        }
    }
}
