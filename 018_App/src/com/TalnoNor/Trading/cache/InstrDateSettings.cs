using System;
using System.Collections.Generic;

namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// One contract date of a futures or options instrument: its dates, its own tradable id, and
    /// the values that override the instrument's (point size, lot limits, price bands, tick table).
    /// For options it also lists the strikes of the series.
    /// </summary>
    [Serializable]
    public class InstrDateSettings
    {
        public string TradableID;
        public long ContractID;
        public string FutureAliasName;
        public string Description;
        public string ISIN;
        public string Underlier;
        public string UnderlierTradableId;
        public DateTime? UnderlierDate;
        public bool IsContinious;
        public bool ShowDayForFutures;
        public int DeliveryStatus;
        public DateTime ContractMonthDate;
        public DateTime ExpirationDate;
        public DateTime MaturityDate;
        public DateTime LastTradeDate;
        public DateTime SettlementDate;
        public DateTime NoticeDate;
        public DateTime FirstTradeDate;
        public DateTime AutoCloseDate;
        public double? LowLimit;
        public double? HightLimit;
        public global::Trading.PriceLimits.ResultCode? PriceLimitMeasure;
        public bool? IsLowLimitFrontEndValidationEnabled;
        public bool? IsHighLimitFrontEndValidationEnabled;
        public TradingMode TradingMode;
        public double CheckIntrinsic;
        public long? LotSize;
        public double? PointSize;
        public double? LotStep;
        public double? FuturesTickCoast;
        public double? MinimalLot;
        public int? MaximalLot;
        public double? MaxLotInCash;
        public int? TradeSessionStatusId;
        public string ExchangeSessionName;
        public List<VariableTick> VariableTicks;
        public Dictionary<string, string> AdditionalFields;
        public List<StrikePriceSettings> StrikePricesList = new List<StrikePriceSettings>();
    }
}
