using System.Reflection;
using ClientApi.Parameters;
using Newtonsoft.Json;

namespace Core
{
    /// <summary>
    /// The parameters of a request that clicks a point of a panel's menu: the menu (a Menu name)
    /// and the point (its command id or text).
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class MenuRequest
    {
        [JsonProperty(ParameterKeys.Guid)]
        public string PanelGuid { get; set; }

        [JsonProperty(ParameterKeys.MenuName)]
        public string MenuName { get; set; }

        [JsonProperty(ParameterKeys.MenuPoint)]
        public string MenuPoint { get; set; }
    }
}
