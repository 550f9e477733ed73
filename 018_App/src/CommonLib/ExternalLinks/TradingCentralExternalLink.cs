using System.Reflection;

namespace CommonLib.ExternalLinks
{
    /// <summary>
    /// The link of kind TradingCentral: the research service's access (its token and the partner id the
    /// broker has there) and the addresses of its three feeds (technical analysis, alerts, candlestick
    /// patterns), which the research panel's requests are built on.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class TradingCentralExternalLink : ExternalLinkBase
    {
        public string Token { get; set; }

        public string PartnerID { get; set; }

        public string TechnicalAnalysis { get; set; }

        public string Alerts { get; set; }

        public string Candlestick { get; set; }
    }
}
