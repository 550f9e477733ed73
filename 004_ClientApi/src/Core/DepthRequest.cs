using System.Reflection;
using ClientApi.Parameters;
using Newtonsoft.Json;

namespace Core
{
    /// <summary>
    /// The parameters of a market depth request: the panel (GUID), and for one level its side (itemName: "bid" or
    /// "ask") and its place from the best price (itemIndex, 0 = best).
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class DepthRequest
    {
        [JsonProperty(ParameterKeys.Guid)]
        public string PanelGuid { get; set; }

        [JsonProperty(ParameterKeys.ItemName)]
        public string ItemName { get; set; }

        [JsonProperty(ParameterKeys.ItemIndex)]
        public int? ItemIndex { get; set; }
    }
}
