using System.Reflection;
using ClientApi.Parameters;
using Newtonsoft.Json;

namespace Core
{
    /// <summary>
    /// The parameters of a request about a quick table of a panel (every table of the panel when
    /// quickTableGUID is not sent), and for a filter: the column, the filter type and its value, or
    /// all to reset the filters.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class QuickTableRequest
    {
        [JsonProperty(ParameterKeys.Guid)]
        public string PanelGuid { get; set; }

        [JsonProperty(ParameterKeys.QuickTableGuid)]
        public string QuickTableGuid { get; set; }

        [JsonProperty(ParameterKeys.ColumnKey)]
        public string ColumnKey { get; set; }

        [JsonProperty(ParameterKeys.FilterType)]
        public string FilterType { get; set; }

        [JsonProperty(ParameterKeys.Value)]
        public string Value { get; set; }

        [JsonProperty(ParameterKeys.All)]
        public bool? All { get; set; }
    }
}
