using System;
using System.Reflection;
using TradeHistory;

namespace CommonLib.ExternalLinks
{
    /// <summary>
    /// A link to a video stream: a live broadcast or a recorded video, valid until it expires.
    /// The stream lists read the page behind it and clear IsValid / UpdateOnTimer when the page
    /// can't be read or the stream has ended.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class LiveStreamExternalLink : ExternalLinkBase
    {
        /// <summary>A live broadcast rather than a recorded video.</summary>
        public bool IsLiveStream { get; set; }

        public bool IsValid { get; set; } = true;

        /// <summary>Whether the stream's page is read again on the list's timer.</summary>
        public bool UpdateOnTimer { get; set; } = true;

        /// <summary>When the link leaves the lists (UTC); never while unset.</summary>
        public DateTime ExpirationTimeUtc { get; set; } = DateTime.MaxValue;

        /// <summary>Whether the user may watch videos (the rule FUNCTION_VIDEO).</summary>
        public static bool AllowLiveStream
        {
            get
            {
                TradingDataManager manager = TradeApplication.Instance?.TradeManager;
                return manager != null && manager.IsAllowedForCurrentUser("FUNCTION_VIDEO");
            }
        }
    }
}
