using System.Reflection;
using ClientApi.Parameters;
using Newtonsoft.Json;

namespace Core
{
    /// <summary>
    /// The parameters of a request about an indicator of a chart panel.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class IndicatorRequest
    {
        [JsonProperty(ParameterKeys.Guid)]
        public string PanelGuid { get; set; }

        [JsonProperty(ParameterKeys.IndicatorGuid)]
        public string IndicatorGuid { get; set; }
    }
}
