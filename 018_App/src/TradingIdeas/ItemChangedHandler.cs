/*
 * Callback receiving a sender and StrategyEventArgs when an item changes.
 */
using bq;

namespace TradingIdeas
{
    public delegate void ItemChangedHandler(object sender, StrategyEventArgs args);
}
