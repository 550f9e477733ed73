namespace TalnoNor.Messages
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using FieldModel;
    
    using Cache = com.TalnoNor.Trading.cache;
    
    // message 57
    internal class OrderDetails : FieldSet
    {
        public OrderDetails() : base(57) { }
        public OrderDetails(App.Messaging.BinaryBuffer buffer) : base(57, buffer) { }

        public long GetContractId() { return GetLong(Schema.ContractId); }
        public long GetInstrumentId() { return GetLong(Schema.OptionContractId); }
        public string GetName() { return GetString(Schema.Name); }
        public double GetMinLot() { return GetDouble(Schema.StrikePrice); }
        /// <summary>
        /// Decimals come from a byte field, so the range is 0 to 255.
        /// </summary>
        public int GetDecimals() { return GetByte(Schema.OptionType); }
        public double GetLowerLimit() { return GetDouble(Schema.PriceLowLimit); }
        public double GetUpperLimit() { return GetDouble(Schema.PriceHiLimit); }
        /// <summary>
        /// With no PriceLimitMesure field the result is -1 cast to OptionType, a value outside the
        /// byte range, so callers can tell it was absent.
        /// </summary>
        public global::Trading.PriceLimits.ResultCode GetOptionType() { return HasField(Schema.PriceLimitMesure) ? (global::Trading.PriceLimits.ResultCode)GetByte(Schema.PriceLimitMesure) : unchecked((global::Trading.PriceLimits.ResultCode)(-1)); }
        public string GetCode() { return GetString(Schema.Description); }
        public int? GetExpiryDays() { return GetNullableInt(Schema.TradeSessionStatusId); }
        public string GetExchangeCode() { return GetStringOrNull(Schema.ExchangeSessionName); }
        public string GetDescription() { return App.Decoders.InstrumentParser.ParseTradableId(this); }
        public string DisplayName { get { return GetString(Schema.Isin); } }
        public double? GetMinimalLot() { return GetNullableDouble(Schema.MinimalLot); }
        public int? GetMaximalLot() { return GetNullableInt(Schema.MaxLot); }

        /// <summary>
        /// Collects id 11 key/value groups into a dictionary; on a duplicate key the last one wins.
        /// Returns an empty dictionary when there are none.
        /// </summary>
        public Dictionary<string, string> GetProperties()
        {
            var aDict = new Dictionary<string, string>();
            var aList = GetGroups<KeyValueEntry>(11);
            if (aList.Count > 0)
            {
                foreach (KeyValueEntry pair in aList)
                {
                    string key = pair.GetKey();
                    string value = pair.GetValue();
                    aDict[key] = value;
                }
            }
            return aDict;
        }

        /// <summary>
        /// Turns id 39 groups into strike price settings. MinimalLot and MaxLot go to the put or
        /// call slot depending on PutEnabled.
        /// </summary>
        public static List<Cache.StrikePriceSettings> ToStrikePriceSettings(FieldSet fs)
        {
            var strikePriceDef = fs.GetGroups<ExecutionOptionFields>(39);
            var strikePrices = new List<Cache.StrikePriceSettings>(strikePriceDef.Count);
            var fields = ProtocolFields.Instance;
            foreach (var o in strikePriceDef)
            {
                // The tolerance is cast from double to decimal; this throws OverflowException for
                // NaN or values beyond the decimal range.
                var item = new Cache.StrikePriceSettings((decimal)o.GetTolerance(), o.IsPartialFill(), o.IsAutoCancel(), null, null);
                if (o.HasField(fields.MinimalLot))
                {
                    if (item.PutEnabled) item.MinimalLotPut = o.GetDouble(fields.MinimalLot);
                    else item.MinimalLotCall = o.GetDouble(fields.MinimalLot);
                }
                if (o.HasField(fields.MaxLot))
                {
                    if (item.PutEnabled) item.MaximalLotPut = o.GetInt(fields.MaxLot);
                    else item.MaximalLotCall = o.GetInt(fields.MaxLot);
                }
                strikePrices.Add(item);
            }
            return strikePrices;
        }

        /// <summary>
        /// When contractID is given, it replaces the contract id on every converted entry. The
        /// decoder argument is not used here.
        /// </summary>
        public static List<InstrumentModels.InstrumentDate> ToInstrumentDates(FieldSet fs, Gateway.IRouteDirectory decoder, long? contractID = null)
        {
            var InstrDateSettingsList = fs.GetGroups<OrderDetails>(57);
            var instrumentDateInfoListConverted = new List<InstrumentModels.InstrumentDate>(InstrDateSettingsList.Count);
            for (int i = 0; i < InstrDateSettingsList.Count; i++)
            {
                var o = InstrDateSettingsList[i];
                var idsConverted = new InstrumentModels.InstrumentDate(contractID.HasValue ? contractID.Value : o.GetContractId(), o.GetInstrumentId(), o.GetName(), o.GetMinLot(), o.GetDecimals())
                {
                    LowerLimit = o.GetLowerLimit(),
                    UpperLimit = o.GetUpperLimit(),
                    OptionType = o.GetOptionType(),
                    Code = o.GetCode(),
                    Properties = o.GetProperties(),
                    ExpiryDays = o.GetExpiryDays(),
                    ExchangeCode = o.GetExchangeCode(),
                    MinimalLot = o.GetMinimalLot(),
                    MaximalLot = o.GetMaximalLot(),
                    Description = o.GetDescription(),
                };
                idsConverted.SetDisplayName(o.DisplayName);
                instrumentDateInfoListConverted.Add(idsConverted);
            }
            return instrumentDateInfoListConverted;
        }

        /// <summary>
        /// Converts the groups once, then applies the whole list to each settings item.
        /// </summary>
        public static void ApplyInstrDateSettings(FieldSet fs, Gateway.IRouteDirectory decoder, List<Cache.InstrDateSettings> InstrDateSettingsList)
        {
            var instrumentDateInfoListConverted = ToInstrumentDates(fs, decoder);
            foreach (Cache.InstrDateSettings item in InstrDateSettingsList)
                InstrumentModels.InstrumentDate.ApplyTo(item, instrumentDateInfoListConverted);
        }
    }
}
