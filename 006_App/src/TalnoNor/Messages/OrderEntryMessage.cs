namespace TalnoNor.Messages
{
    using System;
    using FieldModel;

    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.commons;

    // message 1
    internal class OrderEntryMessage : FieldSet
    {
        /// <summary>
        /// Order type bytes on the wire; ToOrderTypeCode and ToOrderTypeByte map them to and from
        /// int codes.
        /// </summary>
        public const byte Market = 0;
        public const byte Limit = 1;
        public const byte Stop = 2;
        public const byte StopLimit = 3;
        public const byte TrailingStop = 4;
        public const byte MarketToLimit = 5;
        public const byte Undefined = 250;
        /// <summary>
        /// Validity bytes; 8 has no constant and maps to -1 in ToValidityCode.
        /// </summary>
        public const byte ValidityDay = 1;
        public const byte ValidityGoodTillCancel = 2;
        public const byte ValidityImmediate = 3;
        public const byte ValidityFillOrKill = 4;
        public const byte ValidityOpeningAuction = 5;
        public const byte ValidityClosingAuction = 6;
        public const byte ValidityGoodTillDate = 7;
        public const byte ValidityAtMarketClose = 9;

        private static byte PrimarySide = 0;
        private static byte SecondarySide = 1;

        /// <summary>
        /// 10000 maps to 0, and 10001 or 10002 map to 1. Any other code also yields 0, the same
        /// byte as 10000.
        /// </summary>
        public static byte ToSideByte(int oper)
        {
            if (oper == 10000) return PrimarySide;
            if (oper == 10001 || oper == 10002) return SecondarySide;
            return 0;
        }

        /// <summary>
        /// Every byte other than 0 maps back to 10001, so 10002 does not survive a round trip.
        /// </summary>
        public static int ToSideCode(byte oper)
        {
            return oper == PrimarySide ? 10000 : 10001;
        }

        /// <summary>
        /// Bytes 0 and 1 both map to 10031, while ToOrderTypeByte turns 10031 into 1, so Market
        /// becomes Limit after a round trip. Unknown bytes give -1.
        /// </summary>
        public static int ToOrderTypeCode(byte oper)
        {
            switch (oper)
            {
                case 0:
                case 1: return 10031;
                case 2: return 10073;
                case 3: return 10030;
                case 4: return 10033;
                case 5: return 10034;
                case 250: return 10076;
                default: return -1;
            }
        }

        /// <summary>
        /// Several codes share a byte: 10072 and 10073 give 2, and 10030 and 10071 give 3. Unmapped
        /// codes are cast to a byte and wrap modulo 256, for example 10035 gives 75.
        /// </summary>
        public static byte ToOrderTypeByte(int oper)
        {
            switch (oper)
            {
                case 10070: return 0;
                case 10033: return 4;
                case 10072:
                case 10073: return 2;
                case 10030:
                case 10071: return 3;
                case 10031: return 1;
                case 10034: return 5;
                case 10076: return 250;

                default: return (byte)oper;
            }
        }

        /// <summary>
        /// Byte to validity code; 0, 8 and other unknown bytes give -1.
        /// </summary>
        public static int ToValidityCode(byte durat)
        {
            switch (durat)
            {
                case 1: return 10011;
                case 2: return 10008;
                case 3: return 10010;
                case 4: return 11003;
                case 5: return 11000;
                case 6: return 11001;
                case 7: return 11002;
                case 9: return 11009;
                default: return -1;
            }
        }

        /// <summary>
        /// Inverse of ToValidityCode; unknown codes give 0, which ToValidityCode in turn maps to
        /// -1.
        /// </summary>
        public static byte ToValidityByte(int durat)
        {
            switch (durat)
            {
                case 10011: return 1;
                case 10008: return 2;
                case 10010: return 3;
                case 11003: return 4;
                case 11000: return 5;
                case 11001: return 6;
                case 11002: return 7;
                case 11009: return 9;
                default: return 0;
            }
        }

        public OrderEntryMessage() : base(1) { }

        public long GetOrderId() { return GetLong(Schema.OrderId); }
        public void SetOrderId(long orderId) { SetValue(Schema.OrderId, orderId); }
        public string GetBrokerOrderId() { return GetStringOrNull(Schema.ClientOrderId); }
        public void SetBrokerOrderId(string orderId) { SetValue(Schema.ClientOrderId, orderId); }
        public string GetComment() { return GetString(Schema.Comment); }
        public void SetComment(string comment) { SetValue(Schema.Comment, comment); }
        /// <summary>
        /// The spread type is always written. The measure and value are written only when present,
        /// so absent ones keep any earlier value.
        /// </summary>
        public void SetSpread(int spreadType, int? spreadMeasure, double? spreadValue)
        {
            SetValue(Schema.SpreadType, (byte)spreadType);
            if (spreadMeasure.HasValue) SetValue(Schema.SpreadOrderMeasure, (byte)spreadMeasure.Value);
            if (spreadValue.HasValue) SetValue(Schema.SpreadOrderValue, spreadValue);
        }
        public void SetAlgorithm(int algorithm) { SetValue(Schema.OrderAlgorithm, (byte)algorithm); }
        /// <summary>
        /// The type is stored as a byte and converted on each access, so the lossy mappings above
        /// apply.
        /// </summary>
        public int GetOrderType() { return ToOrderTypeCode(GetByte(Schema.OrderType)); }
        public void SetOrderType(int type) { byte value = ToOrderTypeByte(type); SetValue(Schema.OrderType, value); }
        public int GetSide() { return ToSideCode(GetByte(Schema.OperationType)); }
        public void SetSide(int type) { byte value = ToSideByte(type); SetValue(Schema.OperationType, value); }
        public bool IsByBroker() { return GetBool(Schema.IsByBroker); }
        public void SetByBroker(bool isByBroker) { SetValue(Schema.IsByBroker, isByBroker); }
        /// <summary>
        /// The id is stored as a long and exposed as a string. Convert.ToInt64 throws
        /// FormatException on non-numeric text.
        /// </summary>
        public string GetTradableId() { return GetLong(Schema.TradableInstrumentId).ToString(); }
        public void SetTradableId(string tradableId) { SetValue(Schema.TradableInstrumentId, Convert.ToInt64(tradableId)); }
        public long GetParentOrderId() { return GetLong(Schema.BoundToOrderId); }
        public void SetParentOrderId(long id) { SetValue(Schema.BoundToOrderId, id); }
        public double GetPrice() { return GetDouble(Schema.Price); }
        public void SetPrice(double price) { SetValue(Schema.Price, price); }
        public double GetStopPrice() { return GetDouble(Schema.StopPrice); }
        public void SetStopPrice(double price) { SetValue(Schema.StopPrice, price); }
        public double GetLimitPrice() { return GetDouble(Schema.SlPrice); }
        public void SetLimitPrice(double price) { SetValue(Schema.SlPrice, price); }
        public double GetTriggerPrice() { return GetDouble(Schema.SlLimitPrice); }
        public void SetTriggerPrice(double price) { SetValue(Schema.SlLimitPrice, price); }
        public byte GetPriceType() { return GetByte(Schema.SlPriceType); }
        public void SetPriceType(byte priceType) { SetValue(Schema.SlPriceType, priceType); }
        public double GetProtectionPrice() { return GetDouble(Schema.TpPrice); }
        public void SetProtectionPrice(double price) { SetValue(Schema.TpPrice, price); }
        public byte GetSecondaryPriceType() { return GetByte(Schema.TpPriceType); }
        public void SetSecondaryPriceType(byte priceType) { SetValue(Schema.TpPriceType, priceType); }
        public double GetPriceOffset() { return GetDouble(Schema.TrOffset); }
        public void SetPriceOffset(double offset) { SetValue(Schema.TrOffset, offset); }
        public double GetTrailingOffset() { return GetDouble(Schema.SlTrOffset); }
        public void SetTrailingOffset(double offset) { SetValue(Schema.SlTrOffset, offset); }
        public double GetRange() { return GetDouble(Schema.Range); }
        public void SetRange(double range) { SetValue(Schema.Range, range); }
        public double GetAmount() { return GetDouble(Schema.Amount); }
        public void SetAmount(double amount) { SetValue(Schema.Amount, amount); }
        public double GetDisclosedQuantity() { return GetDouble(Schema.DisclosedQuantity); }
        public void SetDisclosedQuantity(double disclosedQty) { SetValue(Schema.DisclosedQuantity, disclosedQty); }
        public int GetValidity() { return ToValidityCode(GetByte(Schema.Validity)); }
        public void SetValidity(int validity) { byte value = ToValidityByte(validity); SetValue(Schema.Validity, value); }
        public void SetCounterparty(string counterparty) { SetValue(Schema.FieldExecutionVenue, counterparty); }
        public int GetAccountId() { return GetInt(Schema.AccountId); }
        public void SetAccountId(int id) { SetValue(Schema.AccountId, id); }
        public int GetClientId() { return GetInt(Schema.UserId); }
        public void SetClientId(int id) { SetValue(Schema.UserId, id); }
        public int GetLevelId() { return GetInt(Schema.RouteId); }
        public void SetLevelId(int id) { SetValue(Schema.RouteId, id); }
        public bool IsOpen() { return GetBool(Schema.IsOpen); }
        public void SetOpen(bool open) { SetValue(Schema.IsOpen, open); }
        public DateTime GetTime() { return GetDateTime(Schema.Date); }
        public void SetTime(DateTime time) { SetValue(Schema.Date, time); }
        /// <summary>
        /// The activation time is kept in the OrderGroupId field as a long.
        /// </summary>
        public long GetActivationTime() { return GetLong(Schema.OrderGroupId); }
        public void SetActivationTime(long time) { SetValue(Schema.OrderGroupId, time); }
        public DateTime GetEndTime() { return GetDateTime(Schema.ExpireAt); }
        public void SetEndTime(DateTime time) { SetValue(Schema.ExpireAt, time); }
        public int GetLinkType() { return GetInt(Schema.OrderLinkType); }
        public void SetLinkType(int linkType) { SetValue(Schema.OrderLinkType, linkType); }
        public void SetLinkedOrderId(string orderId) { SetValue(Schema.ClientOrderIdToLink, orderId); }
        public void SetByStrategy(bool isByStrategy) { SetValue(Schema.IsAutotradeOrder, isByStrategy); }
        public byte GetPanelId() { return GetByte(Schema.ClientPanelId); }
        public void SetPanelId(byte panelID) { SetValue(Schema.ClientPanelId, panelID); }
        public ProductType GetProductType() { return (ProductType)GetByte(Schema.ProductType); }
        public void SetProductType(ProductType type) { SetValue(Schema.ProductType, (byte)type); }
        public void SetSourceId(long id) { SetValue(Schema.TradingSignalId, id); }
        public void SetUserId(long userId) { SetValue(Schema.PowerOfAttorneyUserId, userId); }
        public void SetReceivedBy(int receivedBy) { SetValue(Schema.OrderReceivedBy, receivedBy); }
        public void SetCommissionType(byte commissionType) { SetValue(Schema.CommissionType, commissionType); }
        public void SetCrossRate(double crossRate) { SetValue(Schema.CrossPrice, crossRate); }
        public void SetFirstTriggerPrice(TriggerPrice triggerPrice) { SetValue(Schema.FieldSlTpTriggerPrice, (byte)triggerPrice); }
        public void SetSecondTriggerPrice(TriggerPrice triggerPrice) { SetValue(Schema.FieldSlTriggerPrice, (byte)triggerPrice); }
        public void SetThirdTriggerPrice(TriggerPrice triggerPrice) { SetValue(Schema.FieldTpTriggerPrice, (byte)triggerPrice); }
    }
}
