using System;
using System.Collections.Generic;

namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// One strike of an option series, with the put and the call side side by side: each side has
    /// its own tradable id, ticker, lot limits, price bands, session and extra fields.
    /// </summary>
    [Serializable]
    public class StrikePriceSettings : IComparable<StrikePriceSettings>
    {
        public string StrikeVersion = string.Empty;
        public double StrikePrice;
        public bool PutEnabled;
        public bool CallEnabled;
        public string PutTicker;
        public string CallTicker;
        public string TradableIdPut;
        public string TradableIdCall;
        public double? MinimalLotPut;
        public double? MinimalLotCall;
        public int? MaximalLotPut;
        public int? MaximalLotCall;
        public double? MaxLotInCashPut;
        public double? MaxLotInCashCall;
        public string DescriptionPut;
        public string DescriptionCall;
        public string ISINPut;
        public string ISINCall;
        public int? TradeSessionStatusIdPut;
        public int? TradeSessionStatusIdCall;
        public string ExchangeSessionNamePut;
        public string ExchangeSessionNameCall;
        public global::Trading.PriceLimits.ResultCode PriceLimitMeasurePut = global::Trading.PriceLimits.ResultCode.Unknown;
        public global::Trading.PriceLimits.ResultCode PriceLimitMeasureCall = global::Trading.PriceLimits.ResultCode.Unknown;
        public double LowLimitPut = double.NaN;
        public double LowLimitCall = double.NaN;
        public double HighLimitPut = double.NaN;
        public double HighLimitCall = double.NaN;
        public bool? IsLowLimitFrontEndValidationEnabledPut;
        public bool? IsLowLimitFrontEndValidationEnabledCall;
        public bool? IsHighLimitFrontEndValidationEnabledPut;
        public bool? IsHighLimitFrontEndValidationEnabledCall;
        public TradingMode? TradingModePut;
        public TradingMode? TradingModeCall;
        public Dictionary<string, string> ExtFieldsPut;
        public Dictionary<string, string> ExtFieldsCall;

        public StrikePriceSettings(decimal strikePrice, bool putEnabled, bool callEnabled, string putTicker, string callTicker)
        {
            StrikePrice = (double)strikePrice;
            PutEnabled = putEnabled;
            CallEnabled = callEnabled;
            PutTicker = putTicker;
            CallTicker = callTicker;
        }

        public StrikePriceSettings(string strikeVersion, decimal strikePrice, bool putEnabled, bool callEnabled, string putTicker, string callTicker)
            : this(strikePrice, putEnabled, callEnabled, putTicker, callTicker)
        {
            StrikeVersion = strikeVersion ?? string.Empty;
        }

        /// <summary>Strikes sort by their price (the chain lists them upwards).</summary>
        public int CompareTo(StrikePriceSettings other)
        {
            return other == null ? 1 : StrikePrice.CompareTo(other.StrikePrice);
        }
    }
}
