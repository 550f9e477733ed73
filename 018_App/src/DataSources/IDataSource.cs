/*
 * An order source: its items and events for order updates, cancellations and refreshes.
 */
using System.Collections;
using TradeHistory;

namespace DataSources
{
    public interface IDataSource
    {
        ArrayList Items { get; }

        event Core2.TradeEventHandler OrderUpdated;

        event OrderIdEventHandler OrderCancelled;

        event TradeIdEventHandler Refreshed;
    }
}
