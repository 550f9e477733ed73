using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Serialization
{
    /// <summary>
    /// Reads a saved JSON setting whose shape the reader tests: a list of strings comes back as List&lt;string&gt;,
    /// anything else as the plain value (null for an empty or broken text).
    /// </summary>
    public static class SettingsJson
    {
        public static object Deserialize(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            JToken token;
            try
            {
                token = JToken.Parse(json);
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return null;
            }
            JArray array = token as JArray;
            if (array != null && array.All(x => x.Type == JTokenType.String || x.Type == JTokenType.Null))
            {
                return array.Select(x => (string)x).ToList();
            }
            return token.ToObject<object>();
        }
    }
}
