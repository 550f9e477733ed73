using System.Reflection;
using ClientApi.Parameters;
using Newtonsoft.Json;

namespace Core
{
    /// <summary>
    /// The parameters of a main-window request: the main menu (a Menu name) and its point (the item's name or text).
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class MainWindowRequest
    {
        [JsonProperty(ParameterKeys.MenuName)]
        public string MenuName { get; set; }

        [JsonProperty(ParameterKeys.MenuPoint)]
        public string MenuPoint { get; set; }
    }
}
