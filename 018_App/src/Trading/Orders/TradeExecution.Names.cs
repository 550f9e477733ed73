using System;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Instruments;

namespace Trading.Orders
{
    /// <summary>
    /// The names the trades table reads a fill by.
    /// </summary>
    public partial class TradeExecution
    {

        public double GetStrikePrice() => StrikePrice;

        public double? GetSoldAmount() => SoldAmount;

        public double? GetBoughtAmount() => BoughtAmount;

        public string GetSoldText() => Sold;

        public string GetBoughtText() => Bought;

        public short? GetLeverage() => Leverage;

        public string GetDescription() => Description;

        public string GetExecutionVenue() => ExecutionVenue;

        public string GetExternalOrderId() => ExternalOrderId;

        public InstrumentTypeEnum GetInstrumentType() => InstrumentType;

        /// <summary>The builder trades panel's name of TradableId.</summary>
        public string TradableID => TradableId;
    }
}
