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
    /// get/tree: a control of a panel (the panel itself without controlGUID) with everything in
    /// it, as a tree; with onlyVisible the hidden parts are left out.
    /// </summary>
    class GetBranch : Model.Command {
        public override string Description => "Allow get tree of controls of panel (Parameters: {\"GUID\":\"panel GUID\",\"controlGUID\":\"GUID\"(optional),\"onlyVisible\":value(optional)})";

        public override List<string> Aliases => new List<string> { "tree" };

        public override ApiResponse Execute(string request) {
            var param = JsonHelper.Deserialize<ControlRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid))
                return ApiResponse.UseCorrectParameters;

            IIdentifiedItem element = param.FindElement(out ApiResponse error);
            if (element == null)
                return error;

            bool onlyVisible = param.OnlyVisible ?? false;
            ApiControl tree = element is System.Windows.Forms.Control c ? c.BuildApiTree(onlyVisible) : FromElement(element, onlyVisible);
            if (tree == null)
                return ApiResponse.CreateErrorResponse("Control isn't described");
            return ApiResponse.CreateSuccessResponce(tree);
        }

        private static ApiControl FromElement(IIdentifiedItem element, bool onlyVisible) {
            return element is System.Windows.FrameworkElement f ? f.BuildApiTree(onlyVisible) : null;
        }
    }
}
