using Newtonsoft.Json;

namespace Serialization
{
    /// <summary>
    /// Writes a setting's value (a list, a dictionary, a small object) as JSON text, the form in which the panels
    /// keep such values in their saved layout, and reads it back.
    /// </summary>
    public static class SettingsSerializer
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>The value of the JSON text; default(T) for an empty text.</summary>
        public static T Deserialize<T>(string json)
        {
            return string.IsNullOrEmpty(json) ? default(T) : JsonConvert.DeserializeObject<T>(json);
        }
    }
}
