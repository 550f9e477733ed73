using System.Reflection;
using ClientApi.Parameters;
using Newtonsoft.Json;

namespace Core
{
    /// <summary>
    /// The parameters of a localization request: the locale (the current one when not sent), the key of a text and
    /// the text to set for it.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class LocalizationRequest
    {
        [JsonProperty(ParameterKeys.Locale)]
        public string Locale { get; set; }

        [JsonProperty(ParameterKeys.LocalizationKey)]
        public string LocalizationKey { get; set; }

        [JsonProperty(ParameterKeys.Value)]
        public string Value { get; set; }
    }
}
