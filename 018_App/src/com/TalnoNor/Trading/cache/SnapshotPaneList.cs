using System.Collections.Generic;
using System.Linq;
using TradeHistory;

namespace com.TalnoNor.Trading.cache
{
    /// <summary>The quote panes (Level 1, Level 2 ...) a snapshot instrument's quote is configured for.</summary>
    public class SnapshotPaneList : List<SubscriptionFlags>
    {
        /// <summary>How many times the pane is in the list.</summary>
        public int CountOf(SubscriptionFlags pane) => this.Count(p => p == pane);
    }
}
