using System.Collections.Generic;
using com.TalnoNor.Trading.cache;

namespace InstrumentModels
{
    /// <summary>
    /// The settings the server sends for one option contract of an expiration (group 57): the
    /// expiration's contract id, its ticker (Name), strike (MinLot), put or call (Decimals, 1 =
    /// put), tradable id (Description), ISIN, price limits and how they are measured, trading
    /// session, lot bounds and extra fields. ApplyTo puts them on the put or call side of the
    /// strike row of the same expiration.
    /// </summary>
    public class InstrumentDate
    {
        public readonly long ContractId;
        public readonly long InstrumentId;
        public readonly string Name;
        public readonly double MinLot;
        public readonly int Decimals;

        public double LowerLimit;
        public double UpperLimit;
        public global::Trading.PriceLimits.ResultCode OptionType;
        public string Code;
        public Dictionary<string, string> Properties;
        public int? ExpiryDays;
        public string ExchangeCode;
        public double? MinimalLot;
        public int? MaximalLot;
        public string Description;

        private string displayName;

        public InstrumentDate(long contractId, long instrumentId, string name, double minLot, int decimals)
        {
            ContractId = contractId;
            InstrumentId = instrumentId;
            Name = name;
            MinLot = minLot;
            Decimals = decimals;
        }

        public void SetDisplayName(string value)
        {
            displayName = value;
        }

        /// <summary>
        /// The entries of the item's contract fill the side of their strike row (a row is added
        /// for a strike the item lacks); a value the server left out (a NaN limit, a missing
        /// measure, an empty text) keeps the row's own.
        /// </summary>
        public static void ApplyTo(InstrDateSettings item, List<InstrumentDate> dates)
        {
            foreach (InstrumentDate date in dates)
            {
                if (date.ContractId != item.ContractID)
                    continue;
                bool put = date.Decimals == 1;
                StrikePriceSettings row = item.StrikePricesList.Find(s => s.StrikePrice == date.MinLot);
                if (row == null)
                    item.StrikePricesList.Add(row = new StrikePriceSettings((decimal)date.MinLot, put, !put, null, null));
                if (put)
                {
                    row.PutEnabled = true;
                    row.PutTicker = date.Name;
                    row.TradableIdPut = date.Description;
                    if (!double.IsNaN(date.LowerLimit))
                        row.LowLimitPut = date.LowerLimit;
                    if (!double.IsNaN(date.UpperLimit))
                        row.HighLimitPut = date.UpperLimit;
                    if ((int)date.OptionType >= 0)
                        row.PriceLimitMeasurePut = date.OptionType;
                    row.TradeSessionStatusIdPut = date.ExpiryDays ?? row.TradeSessionStatusIdPut;
                    row.ExchangeSessionNamePut = date.ExchangeCode ?? row.ExchangeSessionNamePut;
                    row.MinimalLotPut = date.MinimalLot ?? row.MinimalLotPut;
                    row.MaximalLotPut = date.MaximalLot ?? row.MaximalLotPut;
                    if (!string.IsNullOrEmpty(date.displayName))
                        row.ISINPut = date.displayName;
                    if (!string.IsNullOrEmpty(date.Code))
                        row.DescriptionPut = date.Code;
                    if (date.Properties != null && date.Properties.Count > 0)
                        row.ExtFieldsPut = new Dictionary<string, string>(date.Properties);
                }
                else
                {
                    row.CallEnabled = true;
                    row.CallTicker = date.Name;
                    row.TradableIdCall = date.Description;
                    if (!double.IsNaN(date.LowerLimit))
                        row.LowLimitCall = date.LowerLimit;
                    if (!double.IsNaN(date.UpperLimit))
                        row.HighLimitCall = date.UpperLimit;
                    if ((int)date.OptionType >= 0)
                        row.PriceLimitMeasureCall = date.OptionType;
                    row.TradeSessionStatusIdCall = date.ExpiryDays ?? row.TradeSessionStatusIdCall;
                    row.ExchangeSessionNameCall = date.ExchangeCode ?? row.ExchangeSessionNameCall;
                    row.MinimalLotCall = date.MinimalLot ?? row.MinimalLotCall;
                    row.MaximalLotCall = date.MaximalLot ?? row.MaximalLotCall;
                    if (!string.IsNullOrEmpty(date.displayName))
                        row.ISINCall = date.displayName;
                    if (!string.IsNullOrEmpty(date.Code))
                        row.DescriptionCall = date.Code;
                    if (date.Properties != null && date.Properties.Count > 0)
                        row.ExtFieldsCall = new Dictionary<string, string>(date.Properties);
                }
            }
        }
    }
}
