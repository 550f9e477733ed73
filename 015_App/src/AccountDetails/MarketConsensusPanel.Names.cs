using System.Collections;

namespace AccountDetails
{
    /// <summary>
    /// The panel base's menu steps and header switch under the names the consensus panel calls them by.
    /// </summary>
    public partial class MarketConsensusPanel
    {
        /// <summary>
        /// Adds the panel base's Symbol Info item to a table's menu (AddSymbolInfoMenu: only where the
        /// user's rights and the panel allow it).
        /// </summary>
        private void ConfigureMenuItems(IList items)
        {
            AddSymbolInfoMenu(items);
        }

        /// <summary>The panel's header is shown (the panel base's HasHeader).</summary>
        private bool ShowHeaders
        {
            get { return HasHeader; }
            set { HasHeader = value; }
        }
    }
}
