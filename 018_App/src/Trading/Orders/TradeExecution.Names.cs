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
        public GAIB TradeInstrument => Instrument;

        public Account TradeAccount => Account;

        public string TradeAccountId => AccountId;

        public double TradeAmount => Amount;

        public double TradePrice => Price;

        public decimal TradeCommission => Commission;

        public decimal RealizedProfitLoss => PnL;

        public DateTime TradeDateTime => Time;

        public string TradeExchange => Exchange;

        /// <summary>The trade's number at the exchange (ExtId).</summary>
        public string ExternalTradeNo => ExtId;

        public ProductType ProductTypeId => ProductType;

        /// <summary>The rate that turns the stored commission and profit back into the account's currency:
        /// the fill's open cross price (ApplyTradeMessage stores Commission = the message's commission / OpenCrossPrise).</summary>
        public decimal CrossPriceToUsd => OpenCrossPrice;

        /// <summary>The fill's money value (Exposure), which the table uses when the trade has no instrument.</summary>
        public double PurchaseValue => Exposure;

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
