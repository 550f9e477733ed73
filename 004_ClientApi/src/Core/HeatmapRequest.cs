using System.Reflection;
using ClientApi.Parameters;
using Newtonsoft.Json;

namespace Core
{
    /// <summary>
    /// The parameters of a heatmap request: the gradation scale (mapGuid, its GUID) and for one interval of it its
    /// place on the scale (itemIndex, 0 = first).
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class HeatmapRequest
    {
        [JsonProperty(ParameterKeys.MapGuid)]
        public string MapGuid { get; set; }

        [JsonProperty(ParameterKeys.ItemIndex)]
        public int? ItemIndex { get; set; }
    }
}
