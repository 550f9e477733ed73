using System.Collections.Generic;
using static com.TalnoNor.Trading.util.Utils;

namespace AccountLookup
{
    /// <summary>
    /// The selector under the time-frame panel's names: its entries (CheckItems when set, ClusterTypes when read),
    /// the texts of the shown selection ("all", "none", "{n} checked") and the refresh of that text.
    /// </summary>
    partial class MultiCheckBoxSelector
    {

        /// <summary>Shows the selection text of the entries just set.</summary>
        public void RefreshList()
        {
            RefreshButtonText();
        }
    }
}
