/*
 * Minimal contract of an alert: a settable enabled flag and a settable name.
 */
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using TradeHistory;
using OrderTypes;
using LorbeVik.Cache.Instruments;

namespace Alerts
{
    public interface IAlertItem
    {
        bool Enabled { get; set; }

        string Name { get; set; }

    }
}
