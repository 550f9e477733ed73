using System.Collections.Generic;
using QuoteSubscriptionItem = App.Messages.SubscribeItem;

namespace TradeCluster
{
    /// <summary>
    /// The subscription items that go to one quote stream.
    /// </summary>
    internal class SubscriptionBatch
    {
        public readonly List<QuoteSubscriptionItem> Items = new List<QuoteSubscriptionItem>();
    }
}
