/*
 * Callback receiving a sender and StrategySubscriptionEventArgs when an item is removed.
 */
using bq;

namespace TradingIdeas
{
    public delegate void ItemRemovedHandler(object sender, StrategySubscriptionEventArgs args);
}
