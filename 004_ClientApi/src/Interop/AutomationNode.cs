using System.Collections.Generic;
using System.Windows.Forms;
using App.Commands;
using App.PanelGroups;
using App.Shared;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Core;
using Model;

namespace Interop
{
    /// <summary>
    /// keyboard: types keys (in the notation of SendKeys, e.g. "abc", "{ENTER}", "^s") into a
    /// control of a panel, which takes the focus first (the panel itself without controlGUID).
    /// </summary>
    internal class AutomationNode : Command
    {
        public override string Description => "Allow press keys on control of panel (Parameters: {\"GUID\":\"panel GUID\",\"controlGUID\":\"GUID\"(optional),\"keys\":\"keys\"})";

        public override List<string> Aliases => new List<string>() { "keyboard" };

        public override ApiResponse Execute(string request)
        {
            var param = JsonHelper.Deserialize<ControlRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid) || string.IsNullOrEmpty(param.Keys))
                return ApiResponse.UseCorrectParameters;

            IIdentifiedItem element = param.FindElement(out ApiResponse error);
            if (!(element is Control control))
                return error ?? ApiResponse.CreateErrorResponse("Control not found");

            if (!element.TryFocus())
                return ApiResponse.CreateErrorResponse("Control can't take the focus");
            JsonHelper.tm(control, () => SendKeys.SendWait(param.Keys));
            return ApiResponse.CreateSuccessResponce(null, null);
        }
    }
}
