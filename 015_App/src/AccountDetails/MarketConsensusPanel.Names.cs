using System.Collections;

namespace AccountDetails
{
    /// <summary>
    /// The panel base's menu steps under the names the consensus panel calls them by.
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
    }
}
