using System.Reflection;

namespace CommonLib.ExternalLinks
{
    /// <summary>
    /// The link of kind ITChartAdvanced: the server's page with the advanced chart. The watchlists keep one
    /// and set the instrument (its tradable id) the page opens with before they dispatch it.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class ITChartAdvancedExternalLink : ExternalLinkBase
    {
        public string TradableId { get; set; }
    }
}
