using Newtonsoft.Json;

namespace CommonLib.ExternalLinks
{
    /// <summary>
    /// A link as the browser panel keeps it in its saved layout (the link's JSON, its properties under their
    /// JsonProperty names) and reads it back, and the names the panel reads the link by.
    /// </summary>
    public partial class ExternalLinkBase
    {

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// The link of a saved text, of the class its kind has (as CreateFromMessage picks it); null when the
        /// text is not a link, so the panel falls back to its saved address or content.
        /// </summary>
        public static ExternalLinkBase Create(string json)
        {
            try
            {
                ExternalLinkBase link = JsonConvert.DeserializeObject<ExternalLinkBase>(json);
                if (link != null && link.LinkType == ExternalLinkType.ITChartAdvanced)
                    link = JsonConvert.DeserializeObject<ITChartAdvancedExternalLink>(json);
                return link;
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
