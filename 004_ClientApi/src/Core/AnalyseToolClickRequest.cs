using System.Reflection;
using ClientApi.Parameters;
using Newtonsoft.Json;

namespace Core
{
    /// <summary>
    /// The parameters of a click on an analyse tool of a chart panel: the button is 0 for the item, 1 for its settings, 2 for its additional button.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class AnalyseToolClickRequest
    {
        [JsonProperty(ParameterKeys.Guid)]
        public string PanelGuid { get; set; }

        [JsonProperty(ParameterKeys.ToolName)]
        public string ToolName { get; set; }

        [JsonProperty(ParameterKeys.Button)]
        public int Button { get; set; }
    }
}
