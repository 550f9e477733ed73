namespace AppPaths
{
    /// <summary>
    /// The addresses the information screens link to, from the broker's branding.
    /// </summary>
    public static partial class PlacementInfo
    {
        /// <summary>
        /// The "how to trade" guide: the broker's help pages (branding rule BRANDING_NET_HELP).
        /// </summary>
        public static string urlHowToTrade
        {
            get { return global::Charting.ActiveTradeManager.GetNetHelpUrl(); }
        }
    }
}
