using System;
using Charting3;

namespace Models
{
    /// <summary>One stored trade of the local history, as the history viewers show it.</summary>
    public class TradeData
    {
        public TradeData(BaseInterval trade)
        {
            Time = trade.LeftTime;
            Price = trade.Values.Length > 0 ? trade.Values[0] : double.NaN;
            Size = trade.Volume;
            AggressorFlag = (int)trade.AgressorFlag;
            BuyerSellerId = trade.Brokers.HasValue ? trade.Brokers.Value.GetSourceId() : 0;
            SessionType = (int)trade.Session;
            LastQuoteId = trade.LastQuoteId ?? -1;
        }

        public DateTime Time { get; private set; }

        public double Price { get; private set; }

        public double Size { get; private set; }

        /// <summary>The aggressor side (a Quote3Message.AgressorFlagType value).</summary>
        public int AggressorFlag { get; private set; }

        /// <summary>The buyer and seller ids packed in one number (0: none).</summary>
        public int BuyerSellerId { get; private set; }

        /// <summary>The session the trade came in (a MainTypes value).</summary>
        public int SessionType { get; private set; }

        /// <summary>The id of the last quote (-1: none).</summary>
        public int LastQuoteId { get; private set; }
    }
}
