using System.Reflection;
using ClientApi.Parameters;
using Newtonsoft.Json;

namespace Core
{
    /// <summary>
    /// The parameters of a request about one panel, or about all panels (onlyVisible, true when not sent).
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class PanelsRequest
    {
        [JsonProperty(ParameterKeys.Guid)]
        public string PanelGuid { get; set; }

        [JsonProperty(ParameterKeys.OnlyVisible)]
        public bool? OnlyVisible { get; set; }
    }
}
