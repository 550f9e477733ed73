using System.Reflection;
using App.Commands;
using App.PanelGroups;
using App.Shared;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Newtonsoft.Json;

namespace Core
{
    /// <summary>
    /// The parameters of a request about a control of a panel: the panel, the control in it (the
    /// panel itself when not sent), and what to do with it.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ControlRequest
    {
        [JsonProperty(ParameterKeys.Guid)]
        public string PanelGuid { get; set; }

        [JsonProperty(ParameterKeys.ControlGuid)]
        public string ControlGuid { get; set; }

        [JsonProperty(ParameterKeys.OnlyVisible)]
        public bool? OnlyVisible { get; set; }

        [JsonProperty(ParameterKeys.MouseButton)]
        public string MouseButton { get; set; }

        [JsonProperty(ParameterKeys.ClickNumber)]
        public int? ClickNumber { get; set; }

        [JsonProperty(ParameterKeys.XCoordinate)]
        public int? X { get; set; }

        [JsonProperty(ParameterKeys.YCoordinate)]
        public int? Y { get; set; }

        [JsonProperty(ParameterKeys.Text)]
        public string Text { get; set; }

        [JsonProperty(ParameterKeys.ItemName)]
        public string ItemName { get; set; }

        [JsonProperty(ParameterKeys.ItemIndex)]
        public int? ItemIndex { get; set; }

        [JsonProperty(ParameterKeys.MouseWheelDelta)]
        public int? MouseWheelDelta { get; set; }

        [JsonProperty(ParameterKeys.Keys)]
        public string Keys { get; set; }

        /// <summary>
        /// The control the request names in its panel (the panel itself without controlGUID); null, with the
        /// answer to send back in error, when the panel or the control is not found.
        /// </summary>
        internal IIdentifiedItem FindElement(out ApiResponse error)
        {
            error = null;
            IIdentifiedItem panel = WindowFinder.FindPanel(PanelGuid, false);
            if (panel == null)
            {
                error = ApiResponse.PanelNotFound;
                return null;
            }
            IIdentifiedItem element = string.IsNullOrEmpty(ControlGuid) ? panel : panel.FindByGuid(ControlGuid);
            if (element == null)
                error = ApiResponse.CreateErrorResponse("Control not found");
            return element;
        }
    }
}
