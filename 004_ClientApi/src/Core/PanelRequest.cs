using System.Reflection;
using ClientApi.Parameters;
using Newtonsoft.Json;

namespace Core
{
    /// <summary>
    /// The parameters of a panel check: the names of the panels, separated by commas (all allowed panels when not sent).
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class PanelRequest
    {
        [JsonProperty(ParameterKeys.PanelNames)]
        public string PanelNames { get; set; }
    }
}
