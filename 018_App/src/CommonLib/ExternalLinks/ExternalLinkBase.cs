using System.Reflection;
using App.Alerts;
using Newtonsoft.Json;

namespace CommonLib.ExternalLinks
{
    /// <summary>
    /// A link the server adds to the terminal's menu (news, research, web pages): its id, title,
    /// address and kind, as the external-link message sends them. The link cache keeps them by id.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public partial class ExternalLinkBase
    {
        [JsonProperty("id")]
        public long Id { get; protected set; }

        [JsonProperty("title")]
        public string Title { get; protected set; }

        [JsonProperty("url")]
        public string Url { get; protected set; }

        [JsonProperty("enabled")]
        public bool IsEnabled { get; protected set; }

        [JsonProperty("type")]
        public ExternalLinkType LinkType { get; protected set; }

        [JsonProperty("target")]
        public string Target { get; protected set; }

        /// <summary>
        /// Whether the link opens in the terminal's own browser panel.
        /// </summary>
        public virtual bool UseInternalBrowser => false;

        public ExternalLinkBase()
        {
        }

        protected virtual void UpdateByMessage(ExternalLinkMessage message)
        {
            Id = message.LinkId;
            Title = message.Title;
            Url = message.Url;
            IsEnabled = message.IsEnabled;
            LinkType = message.LinkType;
            Target = message.Target;
        }

        public static ExternalLinkBase CreateFromMessage(ExternalLinkMessage message)
        {
            ExternalLinkBase link = message.LinkType == ExternalLinkType.ITChartAdvanced ? new ITChartAdvancedExternalLink() : new ExternalLinkBase();
            link.UpdateByMessage(message);
            return link;
        }

        public override string ToString()
        {
            return Title;
        }
    }
}
