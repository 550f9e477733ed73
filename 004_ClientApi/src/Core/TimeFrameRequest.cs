using System.Reflection;
using ClientApi.Parameters;
using Newtonsoft.Json;

namespace Core
{
    /// <summary>
    /// The parameters of a request that sets a chart panel's time frame: the panel (GUID) and the time frame
    /// (timeFrame).
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class TimeFrameRequest
    {
        [JsonProperty(ParameterKeys.Guid)]
        public string PanelGuid { get; set; }

        [JsonProperty(ParameterKeys.TimeFrame)]
        public jd TimeFrame { get; set; }
    }
}
