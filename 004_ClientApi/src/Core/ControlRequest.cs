using System.Reflection;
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
    }
}
