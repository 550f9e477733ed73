using System.Reflection;
using ClientApi.Parameters;
using Newtonsoft.Json;

namespace Core
{
    /// <summary>
    /// The parameters of a request about a drawing tool of a chart panel: the key of the tool as charts/get/drawingtools/all lists it.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class DrawingToolRequest
    {
        [JsonProperty(ParameterKeys.Guid)]
        public string PanelGuid { get; set; }

        [JsonProperty(ParameterKeys.Key)]
        public string ToolKey { get; set; }
    }
}
