using System.Reflection;
using ClientApi.Parameters;
using Newtonsoft.Json;

namespace Core
{
    /// <summary>The parameters of a general settings request: the setting (or group) by name, and the value to set.</summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class SettingRequest
    {
        [JsonProperty(ParameterKeys.ItemName)]
        public string ItemName { get; set; }

        [JsonProperty(ParameterKeys.Value)]
        public string Value { get; set; }
    }
}
