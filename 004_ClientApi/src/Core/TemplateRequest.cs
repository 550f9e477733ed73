using System.Reflection;
using ClientApi.Parameters;
using Newtonsoft.Json;

namespace Core
{
    /// <summary>
    /// The parameters of a request about a chart template of a chart panel.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class TemplateRequest
    {
        [JsonProperty(ParameterKeys.Guid)]
        public string PanelGuid { get; set; }

        [JsonProperty(ParameterKeys.TemplateName)]
        public string TemplateName { get; set; }
    }
}
