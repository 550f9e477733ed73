using Newtonsoft.Json;

namespace BuilderPanels
{
    /// <summary>
    /// The text form of the lists a backtest result keeps in its results file (trades, closed positions, order history,
    /// the statistic report): each is written as the text of one element of the file, with the type of every object
    /// written along with it, so that reading the text back gives the same types.
    /// </summary>
    public static class XmlSerializerHelper
    {
        private static readonly JsonSerializerSettings standardSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.All,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            // A serializable type is written by its fields, so those it marks NonSerialized (its data cache, account,
            // instrument and owner) stay out, as in its binary form.
            ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver { IgnoreSerializableAttribute = false }
        };

        /// <summary>The object's text; indented when asked (the statistic report).</summary>
        public static string SerializeWithStandardSettings(object value, bool indented = false)
        {
            return JsonConvert.SerializeObject(value, indented ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None, standardSettings);
        }

        /// <summary>The object the text holds; null for an empty or unreadable text.</summary>
        public static object DeserializeWithStandardSettings(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            try
            {
                return JsonConvert.DeserializeObject(text, standardSettings);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
