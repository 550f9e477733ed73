using System.Collections.Generic;
using App.Alerts;
using HighLowEvents;

namespace App.HighLowList
{
    /// <summary>
    /// The high / low list's entries of a high-low algorithm message (AlgorithmHighLowMessage.Entries), from the
    /// fields the decoder (HighLowDecoder) reads into each event: the symbol (Symbol), the tradable id (Id) on its
    /// quote route (Offset, the route id), the trading exchange (Description), the last price (Bottom), the change
    /// (Next) and the change in percent (Previous), the volume (Score), the time and the event's kind. The events
    /// carry no market or monthly flag: those stay empty / false.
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
                result.Add(new HighLowData
                {
                    Symbol = entry.Symbol,
                    TradableId = entry.Id,
                    QuoteRouteId = entry.Offset,
                    Exchange = entry.Description,
                    EventType = entry.EventType,
                    Last = entry.Bottom,
                    Change = entry.Next,
                    ChangePercentage = entry.Previous,
                    Volume = entry.Score,
                    Time = entry.Time,
                });
            }
            return result;
        }
    }
}
