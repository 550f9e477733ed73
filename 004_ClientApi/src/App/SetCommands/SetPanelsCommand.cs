namespace App.SetCommands
{
    #region Using directives
    using System.Collections.Generic;
    using Model;
    using App.Commands;
    using App.PanelGroups;
    using App.Shared;
    using ClientApi.api.ResponseModel;
    using ClientApi.Parameters;
    using Core;
    #endregion
    /// <summary>
    /// set/state: puts a panel or window in a state (Normal, Maximize, Minimize, FullScreen,
    /// Close).
    /// </summary>
    class SetPanelsCommand : Command
    {
        public override string Description { get { return "Allow to set state of panel (Parameters: {\"GUID\":\"panel GUID\",\"panelState\":\"Normal|Maximize|Minimize|FullScreen|Close\"})"; } }
        public override List<string> Aliases { get { return new List<string>() { "state" }; } }
        public override ApiResponse Execute(string request)
        {
            PanelStateRequest m = JsonHelper.Deserialize<PanelStateRequest>(request);
            if (m == null || string.IsNullOrEmpty(m.PanelGuid) || string.IsNullOrEmpty(m.PanelState))
                return ApiResponse.UseCorrectParameters;

            IIdentifiedItem panel = WindowFinder.FindPanel(m.PanelGuid, false);
            if (panel == null)
                return ApiResponse.PanelNotFound;

            string error = panel.SetWindowState(m.PanelState);
            if (!string.IsNullOrEmpty(error))
                return ApiResponse.CreateErrorResponse(error);
            return ApiResponse.CreateSuccessResponce(null, null);
        }
    }
}
