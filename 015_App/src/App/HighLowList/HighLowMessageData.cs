using System.Collections.Generic;
using App.Alerts;
using HighLowEvents;

namespace App.HighLowList
{
    /// <summary>
    /// The high / low list's entries of a high-low algorithm message (AlgorithmHighLowMessage.Entries). The
    /// message's events carry the symbol, the price, the previous price, the time and the event's kind; the
    /// change is price - previous and the change in percent is taken against the previous price (0 when no
    /// previous price came). The events carry no instrument ids, exchange, market, volume or monthly flag:
    /// those stay empty / 0 / false, so the list resolves the instrument by its symbol row only.
    /// </summary>
    public static class HighLowMessageData
    {
        public static List<HighLowData> GetHighLowData(this AlgorithmHighLowMessage message)
        {
            var result = new List<HighLowData>();
            if (message == null || message.Entries == null)
            {
                return result;
            }
            foreach (HighLowEvent entry in message.Entries)
            {
                if (entry == null)
                {
                    continue;
                }
                double change = entry.Previous != 0 ? entry.Price - entry.Previous : 0;
                result.Add(new HighLowData
                {
                    Symbol = entry.Symbol,
                    EventType = entry.EventType,
                    Last = entry.Price,
                    Change = change,
                    ChangePercentage = entry.Previous != 0 ? change / entry.Previous * 100.0 : 0,
                    Time = entry.Time,
                });
            }
            return result;
        }
    }
}
