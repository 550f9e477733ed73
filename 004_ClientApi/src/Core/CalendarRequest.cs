using System.Reflection;
using ClientApi.Parameters;
using Newtonsoft.Json;

namespace Core
{
    /// <summary>
    /// The parameters of a calendar request: the date control (by its GUID) and the date and time to put in it.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class CalendarRequest
    {
        [JsonProperty(ParameterKeys.ControlGuid)]
        public string ControlGuid { get; set; }

        [JsonProperty(ParameterKeys.Guid)]
        public string Guid { get; set; }

        [JsonProperty(ParameterKeys.DateTimeValue)]
        public System.DateTime? DateTime { get; set; }
    }
}
