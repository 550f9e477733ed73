using System.Collections.Generic;
using com.TalnoNor.Trading.cache;

namespace InstrumentModels
{
    /// <summary>
    /// The settings the server sends for one contract of an instrument (group 57): its price
    /// limits and how they are measured, its trading session, lot bounds, ISIN and extra fields.
    /// ApplyTo copies them onto the instrument's date settings of the same contract.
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
        /// The entries of the item's contract overwrite its settings; a value the server left out
        /// (a NaN limit, a missing measure, an empty text) keeps the item's own.
        /// </summary>
        public static void ApplyTo(InstrDateSettings item, List<InstrumentDate> dates)
        {
            foreach (InstrumentDate date in dates)
            {
                if (date.ContractId != item.ContractID)
                    continue;
                if (!double.IsNaN(date.LowerLimit))
                    item.LowLimit = date.LowerLimit;
                if (!double.IsNaN(date.UpperLimit))
                    item.HightLimit = date.UpperLimit;
                if ((int)date.OptionType >= 0)
                    item.PriceLimitMeasure = date.OptionType;
                if (date.ExpiryDays.HasValue)
                    item.TradeSessionStatusId = date.ExpiryDays;
                if (date.ExchangeCode != null)
                    item.ExchangeSessionName = date.ExchangeCode;
                if (date.MinimalLot.HasValue)
                    item.MinimalLot = date.MinimalLot;
                if (date.MaximalLot.HasValue)
                    item.MaximalLot = date.MaximalLot;
                if (!string.IsNullOrEmpty(date.displayName))
                    item.ISIN = date.displayName;
                if (!string.IsNullOrEmpty(date.Code))
                    item.Description = date.Code;
                if (date.Properties != null && date.Properties.Count > 0)
                    item.AdditionalFields = new Dictionary<string, string>(date.Properties);
            }
        }
    }
}
