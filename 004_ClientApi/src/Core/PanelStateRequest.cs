using System.Reflection;
using ClientApi.Parameters;
using Newtonsoft.Json;

namespace Core
{
    /// <summary>
    /// The parameters of a request that puts a panel or window in a state (a WindowState name).
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class PanelStateRequest
    {
        [JsonProperty(ParameterKeys.Guid)]
        public string PanelGuid { get; set; }

        [JsonProperty(ParameterKeys.PanelState)]
        public string PanelState { get; set; }
    }
}
