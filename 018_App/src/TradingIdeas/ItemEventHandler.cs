/*
 * Callback receiving a sender and SignalEventArgs.
 */
using bq;

namespace TradingIdeas
{
    public delegate void ItemEventHandler(object sender, SignalEventArgs args);
}
