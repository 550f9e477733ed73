using Newtonsoft.Json;

namespace Charting
{
    /// <summary>
    /// Text form of the cached data the connection saves between sessions (routes, instruments,
    /// plans ...). The type of every object is written along with it, so Deserialize gives back
    /// the same types that were saved.
    /// </summary>
    public static class JsonFallbackParser
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.All,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
        };

        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, settings);
        }

        /// <summary>
        /// Empty or unreadable text gives null.
        /// </summary>
        public static object Deserialize(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            try
            {
                return JsonConvert.DeserializeObject(text, settings);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
