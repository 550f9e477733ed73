namespace App.GetCommands
{
    #region Using directives
    using System.Collections.Generic;
    using Model;
    using ClientApi.api.ResponseModel;
    using ClientApi.Parameters;
    using App.PanelGroups;
    using App.Shared;
    using Core;
    #endregion
    /// <summary>
    /// panels/get/visible: whether a panel or window is shown.
    /// </summary>
    class GetPanelVisibilityCommand : Command
    {
        public override string Description { get { return "Allow to get visibility of panel (Parameters: {\"GUID\":\"panel GUID\"})"; } }
        public override List<string> Aliases
        {
            get
            {
                return new List<string>() { "visible" };
            }
        }
        public override ApiResponse Execute(string request)
        {
            PanelsRequest m = JsonHelper.Deserialize<PanelsRequest>(request);
            if (m == null || string.IsNullOrEmpty(m.PanelGuid))
                return ApiResponse.UseCorrectParameters;

            IIdentifiedItem panel = WindowFinder.FindPanel(m.PanelGuid, false);
            if (panel == null)
                return ApiResponse.PanelNotFound;

            bool visible = panel is System.Windows.Forms.Control control ? control.Visible : IsShown(panel);
            return ApiResponse.CreateSuccessResponce(new StatusValue<bool>(visible));
        }

        private static bool IsShown(IIdentifiedItem element)
        {
            return element is System.Windows.UIElement e && e.Dispatcher.Invoke(() => e.IsVisible);
        }
    }
}
