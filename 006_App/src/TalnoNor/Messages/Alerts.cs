using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.Alerts;
using com.TalnoNor.Trading.cache;
using App.Messaging;
using FieldModel;
using InstrumentModels;
using Messages2;
using SelviFen.Messages;
using __nace610bb5dc23c8bbc321a66;

using AlertMessage = App.Alerts.AlertMessage;
using ReportState = OrderTypes.DataMode;

namespace TalnoNor.Messages
{
    internal class QuoteSnapshot : FieldSet
    {
        public double Price
        {
            get { return GetDouble(Schema.FieldPercent); }
            set { SetDouble(Schema.FieldPercent, value); }
        }

        public DateTime Timestamp
        {
            get { return GetDateTime(Schema.Date); }
            set { SetDateTime(Schema.Date, value); }
        }

        public QuoteSnapshot() : base(87)
        {
        }

        public QuoteSnapshot(BinaryBuffer buffer) : base(87, buffer)
        {
        }
    }

    internal class QuoteDetails : FieldSet
    {
        public double Price
        {
            get { return GetDouble(Schema.FieldPercent); }
            set { SetDouble(Schema.FieldPercent, value); }
        }

        public DateTime Timestamp
        {
            get { return GetDateTime(Schema.Date); }
            set { SetDateTime(Schema.Date, value); }
        }

        public long Volume
        {
            get { return GetLong(Schema.TradableInstrumentId); }
            set { SetLong(Schema.TradableInstrumentId, value); }
        }

        public int QuoteRouteId
        {
            get { return GetInt(Schema.RouteId); }
            set { SetInt(Schema.RouteId, value); }
        }

        public QuoteDetails() : base(88)
        {
        }

        public QuoteDetails(BinaryBuffer buffer) : base(88, buffer)
        {
        }
    }

    internal class OrderInfo : FieldSet
    {
        public OrderInfo() : base(22)
        {
        }

        public OrderInfo(BinaryBuffer buffer) : base(22, buffer)
        {
        }

        public OrderInfo(FieldSet fields) : base(22, fields)
        {
        }

        public string GetName()
        {
            return GetString(Schema.Name);
        }

        public DateTime GetCreatedAt()
        {
            return GetDateTime(Schema.StartTime);
        }

        public DateTime GetExpiresAt()
        {
            return GetDateTime(Schema.EndTime);
        }

        public string GetCode()
        {
            return GetString(Schema.BrandingKey);
        }

        public long GetQuantity()
        {
            return GetLong(Schema.Size);
        }

        public int GetStatus()
        {
            return GetInt(Schema.Version);
        }

        public bool IsActive()
        {
            return GetBool(Schema.IsCompressed);
        }
    }

    internal partial class TickFields : FieldSet
    {
        public TickFields() : base(23)
        {
        }

        public TickFields(BinaryBuffer buffer) : base(23, buffer)
        {
        }

        public TickFields(FieldSet fields) : base(23, fields)
        {
        }

        public DateTime GetTradeTime()
        {
            return GetDateTime(Schema.Timestamp);
        }

        public byte? GetPriority()
        {
            return GetNullableByte(Schema.BarsType);
        }

        public double? GetBidPrice()
        {
            return GetNullableDouble(Schema.Open);
        }

        public double? GetAskPrice()
        {
            return GetNullableDouble(Schema.High);
        }

        public double? GetLastPrice()
        {
            return GetNullableDouble(Schema.Low);
        }

        public double? GetOpenPrice()
        {
            return GetNullableDouble(Schema.ClosePrice);
        }

        public double? GetClosePrice()
        {
            return GetNullableDouble(Schema.MainClosePrice);
        }

        public double? GetHighPrice()
        {
            return GetNullableDouble(Schema.Ask);
        }

        public double? GetLowPrice()
        {
            // The double field is preferred; the integer field is a fallback, and null means
            // neither is present.
            if (HasField(Schema.AskVolume))
                return GetDouble(Schema.AskVolume);
            if (HasField(Schema.AskSize))
                return GetInt(Schema.AskSize);
            return null;
        }

        public double? GetSettlePrice()
        {
            // This is not a nullable read, so the result is never null, even though the return
            // type allows it.
            return GetDouble(Schema.Bid);
        }

        public double? GetMinPrice()
        {
            if (HasField(Schema.BidVolume))
                return GetDouble(Schema.BidVolume);
            if (HasField(Schema.BidSize))
                return GetInt(Schema.BidSize);
            return null;
        }

        public double? GetPointSize()
        {
            return GetNullableDouble(Schema.Price);
        }

        /// <summary>
        /// The fallback reads cpy as a long, where the other two price getters fall back to an int
        /// field.
        /// </summary>
        public double? GetMaxPrice()
        {
            if (HasField(Schema.Volume))
                return GetDouble(Schema.Volume);
            if (HasField(Schema.Size))
                return GetLong(Schema.Size);
            return null;
        }

        public byte? GetSide()
        {
            return GetNullableByte(Schema.SessionPeriodType);
        }

        public long GetVolume()
        {
            return GetLong(Schema.Ticks);
        }

        public byte? GetStatusCode()
        {
            return GetNullableByte(Schema.Type);
        }


        public short? GetDecimals()
        {
            return GetNullableShort(Schema.FieldSubId);
        }

        public long? GetSequence()
        {
            return GetNullableLong(Schema.FieldSubIdDate);
        }
    }

    internal class AlertRequestFields : FieldSet
    {
        public AlertRequestFields() : base(70)
        {
        }

        public AlertRequestFields(BinaryBuffer buffer) : base(70, buffer)
        {
        }

        public AlertRequestFields(FieldSet fields) : base(70, fields)
        {
        }

        public void SetName(string name)
        {
            SetValue(Schema.Name, name);
        }

        public void SetDescription(string name)
        {
            SetValue(Schema.Value, name);
        }

        public void SetRestriction(int restriction)
        {
            SetValue(Schema.FieldRestriction, restriction);
        }

        public void SetOverridden(bool isOverriden)
        {
            SetValue(Schema.FieldIsOverridden, isOverriden);
        }
    }

    internal class OrderFields : FieldSet
    {
        public OrderFields() : base(79)
        {
        }

        public OrderFields(BinaryBuffer buffer) : base(79, buffer)
        {
        }

        public int AccountId
        {
            get { return GetInt(Schema.AccountId); }
            set { SetInt(Schema.AccountId, value); }
        }

        public int Quantity
        {
            get { return GetInt(Schema.FieldPortfolioModelId); }
            set { SetInt(Schema.FieldPortfolioModelId, value); }
        }

        public int Side
        {
            get { return OrderEntryMessage.ToOrderTypeCode(GetByte(Schema.OrderType)); }
            set { SetByte(Schema.OrderType, OrderEntryMessage.ToOrderTypeByte(value)); }
        }

        public int TimeInForce
        {
            get { return OrderEntryMessage.ToValidityCode(GetByte(Schema.Validity)); }
            set { SetByte(Schema.Validity, OrderEntryMessage.ToValidityByte(value)); }
        }
    }

    internal class OrderPriceFields : FieldSet
    {
        public OrderPriceFields() : base(74)
        {
        }

        public OrderPriceFields(BinaryBuffer buffer) : base(74, buffer)
        {
        }

        public long? TradableId
        {
            get { return GetNullableLong(Schema.TradableInstrumentId); }
            // Assigning null throws, because .Value is read before the field is set.
            set { SetLong(Schema.TradableInstrumentId, value.Value); }
        }

        public int? QuoteRouteId
        {
            get { return GetNullableInt(Schema.RouteId); }
            set { SetInt(Schema.RouteId, value.Value); }
        }

        public double Price
        {
            get { return GetDouble(Schema.FieldPercent); }
            set { SetDouble(Schema.FieldPercent, value); }
        }
    }

    internal class RankingFields : FieldSet
    {
        public SpreadSettings Summary
        {
            get { return GetFirstGroup<SpreadSettings>(82); }
        }

        public PriceAdjustment BestGroup
        {
            get
            {
                // First throws if no group of type 85 has the Best day type; the same applies to
                // Worst below.
                return
                    GetGroups<PriceAdjustment>(85)
                        .First(group => group.DayType == PercentAbsoluteDayType.Best);
            }
        }

        public PriceAdjustment WorstGroup
        {
            get
            {
                return
                    GetGroups<PriceAdjustment>(85)
                        .First(group => group.DayType == PercentAbsoluteDayType.Worst);
            }
        }

        public RankingFields() : base(83)
        {
        }

        public RankingFields(BinaryBuffer buffer) : base(83, buffer)
        {
        }
    }

    internal class OrderDetails2 : FieldSet
    {
        public OrderDetails2() : base(80)
        {
        }

        public OrderDetails2(BinaryBuffer buffer) : base(80, buffer)
        {
        }

        public int AccountId
        {
            get { return GetInt(Schema.AccountId); }
            set { SetInt(Schema.AccountId, value); }
        }

        public long TradableId
        {
            get { return GetLong(Schema.TradableInstrumentId); }
            set { SetLong(Schema.TradableInstrumentId, value); }
        }

        public double Amount
        {
            get { return GetDouble(Schema.Amount); }
            set { SetDouble(Schema.Amount, value); }
        }

        public int Side
        {
            get { return OrderEntryMessage.ToOrderTypeCode(GetByte(Schema.OrderType)); }
            set { SetByte(Schema.OrderType, OrderEntryMessage.ToOrderTypeByte(value)); }
        }

        public int Direction
        {
            get { return OrderEntryMessage.ToSideCode(GetByte(Schema.OperationType)); }
            set { SetByte(Schema.OperationType, OrderEntryMessage.ToSideByte(value)); }
        }

        public double PointSize
        {
            get { return GetDouble(Schema.Price); }
            set { SetDouble(Schema.Price, value); }
        }

        public int TimeInForce
        {
            get { return OrderEntryMessage.ToValidityCode(GetByte(Schema.Validity)); }
            set { SetByte(Schema.Validity, OrderEntryMessage.ToValidityByte(value)); }
        }

        public int QuoteRouteId
        {
            get { return GetInt(Schema.RouteId); }
            set { SetInt(Schema.RouteId, value); }
        }

        public DateTime Date
        {
            get { return GetDateTime(Schema.Timestamp); }
            set { SetDateTime(Schema.Timestamp, value); }
        }

        public com.TalnoNor.Trading.cache.ProductType ProductType
        {
            get { return (com.TalnoNor.Trading.cache.ProductType) GetByte(Schema.ProductType); }
            set { SetByte(Schema.ProductType, (byte) value); }
        }

        public bool IsEnabled {
            // An absent flag counts as enabled; only an explicit false disables it.
            get { return !HasField(Schema.IsOpen) || GetBool(Schema.IsOpen); }
            set { SetBool(Schema.IsOpen, value); }
        }
    }

    internal class TimestampFields : FieldSet
    {
        public TimestampFields() : base(11)
        {
        }

        public TimestampFields(BinaryBuffer buffer) : base(11, buffer)
        {
        }

        public TimestampFields(FieldSet fields) : base(11, fields)
        {
        }

        public DateTime CreatedAt
        {
            get { return GetDateTime(Schema.Date); }
        }
    }

    internal class NamedStatusFields : FieldSet
    {
        public NamedStatusFields() : base(77)
        {
        }

        public int StatusCode
        {
            get { return GetByte(Schema.Type); }
        }

        public string Name
        {
            get { return GetString(Schema.Name); }
        }
    }

    internal class NodeFields : FieldSet
    {
        public NodeFields() : base(75)
        {
        }

        public string Label
        {
            get { return GetStringOrNull(Schema.Name); }
        }

        public EntryGroupFields Child
        {
            get { return GetFirstGroup<EntryGroupFields>(76); }
        }

        public List<ValueListFields> Items
        {
            get { return GetGroups<ValueListFields>(78); }
        }
    }

    internal class EntryGroupFields : FieldSet
    {
        public EntryGroupFields() : base(76)
        {
        }

        public List<NamedStatusFields> Entries
        {
            get { return GetGroups<NamedStatusFields>(77); }
        }
    }

    internal class ValueListFields : FieldSet
    {
        public ValueListFields() : base(78)
        {
        }

        public List<string> GetValues()
        {
            return GetValueAs<List<string>>(Schema.Content);
        }
    }

    internal class QuoteRouteFields : FieldSet
    {
        public QuoteRouteFields() : base(14)
        {
        }

        public QuoteRouteFields(BinaryBuffer buffer) : base(14, buffer)
        {
        }

        public int GetQuoteRouteId()
        {
            return GetInt(Schema.RouteId);
        }

        public void SetQuoteRouteId(int id)
        {
            SetValue(Schema.RouteId, id);
        }
    }

    internal class ScheduleFields : FieldSet
    {
        public ScheduleFields() : base(20)
        {
        }

        public ScheduleFields(BinaryBuffer buffer) : base(20, buffer)
        {
        }

        public ScheduleFields(FieldSet fields) : base(20, fields)
        {
        }

        public string GetText()
        {
            return GetString(Schema.SessionDescr);
        }

        public int GetCount()
        {
            return GetInt(Schema.SessionType);
        }

        public DateTime GetStartTime()
        {
            return GetDateTime(Schema.SessionBegin);
        }

        public DateTime GetEndTime()
        {
            return GetDateTime(Schema.SessionEnd);
        }
    }

    internal class ReferenceFields : FieldSet
    {
        public ReferenceFields() : base(55)
        {
        }

        public ReferenceFields(BinaryBuffer buffer) : base(55, buffer)
        {
        }

        public string GetReference()
        {
            return GetString(Schema.Source);
        }

        public short GetShortCode()
        {
            return GetShort(Schema.SourceId);
        }

        public string GetDescription()
        {
            return GetString(Schema.SourceExtId);
        }
    }

    internal class LimitFields : FieldSet
    {
        public LimitFields() : base(27)
        {
        }

        public LimitFields(BinaryBuffer buffer) : base(27, buffer)
        {
        }

        public long GetOrderNumber()
        {
            return GetLong(Schema.Id);
        }

        public int GetLotSize()
        {
            return GetInt(Schema.FieldInstrumentTypeId);
        }

        public int GetDecimalPlaces()
        {
            return GetInt(Schema.InstrumentId);
        }

        public double GetLowerLimit()
        {
            return GetDouble(Schema.Spread);
        }

        public double GetUpperLimit()
        {
            return GetDouble(Schema.BidShift);
        }

        public double GetTheoreticalPrice()
        {
            return GetDouble(Schema.AskShift);
        }

        public int GetFlags()
        {
            return GetInt(Schema.SpreadMode);
        }

        public ReportState GetState()
        {
            return (ReportState) GetInt(Schema.SpreadMeasure);
        }
    }

    internal class ExecutionOptionFields : FieldSet
    {
        public ExecutionOptionFields() : base(39)
        {
        }

        public ExecutionOptionFields(BinaryBuffer buffer) : base(39, buffer)
        {
        }

        public double GetTolerance()
        {
            return GetDouble(Schema.StrikePrice);
        }

        public bool IsAutoCancel()
        {
            return GetBool(Schema.EnableCall);
        }

        public bool IsPartialFill()
        {
            return GetBool(Schema.EnablePut);
        }
    }

    internal partial class TradableRequestFields : FieldSet
    {
        public int Counter;

        /// <summary>
        /// The instrument and the subscription flags the request was made for, which its answer
        /// is matched back to.
        /// </summary>
        internal LorbeVik.Cache.Instruments.InstrumentDescription Instrument;

        internal int Flags;

        public TradableRequestFields() : base(2)
        {
        }

        public TradableRequestFields(BinaryBuffer buffer) : base(2, buffer)
        {
        }

        public string GetTradableIdText()
        {
            return GetLong(Schema.TradableInstrumentId).ToString();
        }

        public void SetTradableId(string tradableId)
        {
            // The sign is dropped, so "-42" and "42" store the same id; text that is not a number
            // makes Convert throw.
            SetValue(Schema.TradableInstrumentId, Math.Abs(Convert.ToInt64(tradableId)));
        }

        public int GetQuoteRouteId()
        {
            return GetInt(Schema.RouteId);
        }

        public void SetQuoteRouteId(int quoteRouteId)
        {
            SetValue(Schema.RouteId, quoteRouteId);
        }

        public int GetRequestType()
        {
            return GetInt(Schema.SubscriptionType);
        }

        public short? GetLeverage()
        {
            return GetNullableShort(Schema.ErrorCode);
        }

        public void SetRequestType(int type)
        {
            SetValue(Schema.SubscriptionType, type);
        }

        public void SetLightMode(bool light)
        {
            SetValue(Schema.LightSubs, light);
        }

        public void SetGroupId(int groupID)
        {
            SetValue(Schema.GroupId, groupID);
        }

        public int GetGroupId()
        {
            return GetInt(Schema.GroupId);
        }

        public void SetPriority(byte value)
        {
            SetValue(Schema.SubscriptionPeriodicity, value);
        }


    }

    internal class QuoteRouteRequestFields : FieldSet
    {
        public QuoteRouteRequestFields() : base(38)
        {
        }

        public QuoteRouteRequestFields(BinaryBuffer buffer) : base(38, buffer)
        {
        }

        public int GetQuoteRouteId()
        {
            return GetInt(Schema.RouteId);
        }

        public void SetQuoteRouteId(int id)
        {
            SetValue(Schema.RouteId, id);
        }
    }

    internal class DescriptionFields : FieldSet
    {
        public DescriptionFields() : base(12)
        {
        }

        public DescriptionFields(BinaryBuffer buffer) : base(12, buffer)
        {
        }

        public int GetSequenceNumber()
        {
            // The field is stored as a byte, so the sequence number is limited to 0..255.
            return GetByte(Schema.AddressProtocol);
        }

        public string GetDescription()
        {
            return GetString(Schema.Value);
        }
    }

    internal class VariableTickGroupFields : FieldSet
    {
        public VariableTickGroupFields() : base(40)
        {
        }

        public VariableTickGroupFields(BinaryBuffer buffer) : base(40, buffer)
        {
        }

        #region VariableTicks

        public void SetLimitPrice(double value)
        {
            SetDouble(Schema.PriceLowLimit, value);
        }

        public double GetLimitPrice()
        {
            return GetDouble(Schema.PriceLowLimit);
        }

        public void SetTriggered(bool value)
        {
            SetBool(Schema.AllowLimit, value);
        }

        public bool? GetTriggered()
        {
            return GetNullableBool(Schema.AllowLimit);
        }

        public void SetPointSize(double pointsize)
        {
            SetDouble(Schema.PointSize, pointsize);
        }

        public double GetPointSize()
        {
            return GetDouble(Schema.PointSize);
        }

        public void SetTickCost(double tickCost)
        {
            SetDouble(Schema.TickCoast, tickCost);
        }

        /// <summary>
        /// A tick cost of zero, including an absent field if GetDouble yields 0, is read as 1, so
        /// callers never get a zero cost.
        /// </summary>
        public double GetTickCost()
        {
            var value = GetDouble(Schema.TickCoast);
            if (value == 0)
            {
                value = 1;
            }
            return value;
        }

        /// <summary>
        /// Builds ordered price tiers from the tick groups; the groups are assumed to be sorted by
        /// ascending limit price, since each tier ends where the next one starts.
        /// </summary>
        public static List<VariableTick> BuildVariableTicks(List<VariableTickGroupFields> variableTickGroups, double pointsize)
        {
            // Capacity is Count + 1 because one more tier covering negative infinity up to the
            // first limit is inserted below.
            var vTicks = new List<VariableTick>(variableTickGroups.Count + 1);
            var includes = new List<bool?>();
            // All triggered flags are collected first, so each group can look ahead at the next
            // group's flag.
            foreach (var group in variableTickGroups)
            {
                includes.Add(group.GetTriggered());
            }

            for (var i = 0; i < variableTickGroups.Count; i++)
            {
                var group = variableTickGroups[i];

                // For group i, an explicit triggered flag wins; when it is absent, the left border
                // is included only if this is the last group or the next group's flag is absent or
                // false.
                var includeLeftBorder = group.GetTriggered() ?? (i == variableTickGroups.Count - 1 || includes[i + 1] == null || !includes[i + 1].Value);

                // The right border of a tier is the next tier's limit price, so the tiers tile the
                // price axis without gaps; the last tier runs to positive infinity. Example:
                // limits 1, 10, 100 give ranges [1,10), [10,100), [100,+inf).
                var rightBorder = (double) (i != variableTickGroups.Count - 1 ? variableTickGroups[i + 1].GetLimitPrice() : double.PositiveInfinity);

                vTicks.Add(new VariableTick(group.GetLimitPrice(), rightBorder, includeLeftBorder, group.GetPointSize(), group.GetTickCost()));
            }

            // The tier below the first limit copies the first group's point size, tick cost and
            // border flag, so prices under the lowest limit are priced as if they were in the
            // first tier.
            if (vTicks.Count != 0)
            {
                vTicks.Insert(0, new VariableTick(double.NegativeInfinity, vTicks[0].LeftBorder,
                    vTicks[0].IncludeLeftBorder, vTicks[0].PointSize, vTicks[0].TickCost));
            }
            else
            {
                // With no groups, a single tier covers the whole price axis, using the caller's
                // point size and a tick cost of 1.
                vTicks.Add(new VariableTick(double.NegativeInfinity, double.PositiveInfinity, true, pointsize, 1));
            }

            return vTicks;
        }

        #endregion
    }

    internal class PretradeRiskFields : FieldSet
    {

        public double? LimitPrice => GetValueAs<double?>(Schema.PriceLowLimit);

        public double Margin => GetValueAs<double>(Schema.FieldLastChange);
        
        public PretradeRiskFields() : base(110)
        {
        }

        public PretradeRiskFields(BinaryBuffer buffer) : base(110, buffer)
        {
        }

        /// <summary>
        /// Turns the repeated group 110 into margin tiers. Tier i runs from its own limit price, or
        /// 0 when the limit is absent, up to the next tier's limit price; the last tier is
        /// open-ended.
        /// </summary>
        public static List<PretradeRiskInfo> BuildPretradeRisks(FieldSet fieldSet)
        {
            var preTradeRisks = new List<PretradeRiskInfo>();
            var preTradeRiskFieldSets = fieldSet.GetGroups<PretradeRiskFields>(110);
            for (int i = 0; i < preTradeRiskFieldSets.Count; i++)
            {
                var preTradeRisk = preTradeRiskFieldSets[i];
                var leftBorder = preTradeRisk.LimitPrice;
                var riskPercent = preTradeRisk.Margin;
                var firstDigit = leftBorder ?? 0;
                // Every tier after the first must carry a limit price, because .Value throws on
                // null. Example: limits null, 50, 200 give [0,50), [50,200), [200,+inf).
                var secondDigit = i == preTradeRiskFieldSets.Count - 1
                    ? double.PositiveInfinity
                    : preTradeRiskFieldSets[i + 1].LimitPrice.Value;
                preTradeRisks.Add(new PretradeRiskInfo(firstDigit, secondDigit, riskPercent));
            }

            return preTradeRisks;
        }
    }

    internal partial class OrderPlacementMessage : TradeMessageBase
    {
        public OrderPlacementMessage() : this(new FieldSet())
        {
        }

        public OrderPlacementMessage(FieldSet fieldSet) : base(fieldSet)
        {
            Code = 76;
        }

        public void SetAssetId(int assetId)
        {
            SetField(fieldIds.AssetId, assetId);
        }

        /// <summary>
        /// Servers whose highest known field id reaches dnd take the operation type as a short in
        /// that field; older servers take it as a byte in clc, which truncates values above 255.
        /// </summary>
        public void SetOperationType(int operationType, int serverMaxField)
        {
            if (serverMaxField >= fieldIds.FieldOperationType2)
            {
                SetField(fieldIds.FieldOperationType2, (short)operationType);
                return;
            }
            SetField(fieldIds.OperationType, (byte)operationType);
        }

        public void SetAccountId(int accountId)
        {
            SetField(fieldIds.AccountId, accountId);
        }

        public void SetCounterId(long counterId)
        {
            SetField(fieldIds.CounterId, counterId);
        }

        public void SetAmount(double amount)
        {
            SetField(fieldIds.Amount, amount);
        }

        public void SetComment(string comment)
        {
            SetField(fieldIds.Comment, comment);
        }

        /// <summary>
        /// A reserved withdrawal of the withdrawal window as this account operation request: its account, kind, amount
        /// (negative) and note, and the asset when it names one; sent with no wait, as the server answers it with the
        /// account's new balance.
        /// </summary>
        public static void SendOperation(App.Trading.Gateway.ZaltalixGateway processor, global::Connection.ReserveWithdrawOperation operation)
        {
            var msg = new OrderPlacementMessage();
            int.TryParse(operation.AccountId, out int accountId);
            msg.SetAccountId(accountId);
            msg.SetCounterId(-1L);
            msg.SetAmount((double)operation.TransferAmount);
            msg.SetComment(operation.Notes ?? "");
            msg.SetOperationType(operation.OperationTypeId, processor.Session.ProtocolVersion);
            msg.SetField(processor.Session.FieldIds.RequestId, (int)msg.ReadRequestId());
            if (operation.AssetID != -1)
            {
                msg.SetAssetId(operation.AssetID);
            }
            processor.SendRequest(msg);
        }

        /// <summary>
        /// A transfer of the transfer window as this account operation request: the account the money leaves, the
        /// account it goes to (the counter id), its kind, amount (negative) and asset. Waits for the server's account
        /// operation (78) that answers it; a reject's text becomes the request's error.
        /// </summary>
        public static void SendTransfer(App.Trading.Gateway.ZaltalixGateway processor, global::Transfers.TransferRequest transfer)
        {
            var msg = new OrderPlacementMessage();
            int.TryParse(transfer.AccountId, out int accountId);
            long.TryParse(transfer.CounterAccountId, out long counterId);
            msg.SetAccountId(accountId);
            msg.SetCounterId(counterId);
            msg.SetAmount(transfer.Amount);
            msg.SetOperationType(transfer.OperationType, processor.Session.ProtocolVersion);
            if (transfer.AssetId != -1)
            {
                msg.SetAssetId(transfer.AssetId);
            }
            processor.OrderCache.SendAndGetSingle<App.Alerts.PositionMessage2>(msg, transfer);
        }

    }

    internal partial class CrossOrderMessage : TradeMessageBase
    {
        public CrossOrderMessage() : this(new FieldSet())
        {
        }

        public CrossOrderMessage(FieldSet fieldSet) : base(fieldSet)
        {
            Code = 77;
        }

        public void SetOrderId(long orderId)
        {
            SetField(fieldIds.OrderId, orderId);
        }

        public void SetCrossPrice(double crossPrice)
        {
            SetField(fieldIds.CrossPrice, crossPrice);
        }

        public void SetCrossAmount(double amount)
        {
            SetField(fieldIds.Amount, amount);
        }

        public void SetMode(int mode)
        {
            SetField(fieldIds.Mode, mode);
        }

    }

    internal abstract partial class AlertMessageBase : TradeMessageBase
    {
        public long TradableId
        {
            // These direct casts throw if the field is missing, because GetField yields an object
            // that is unboxed to the exact type, including the byte-backed enums below.
            get { return (long)this.GetField(fieldIds.TradableInstrumentId); }
            set { this.SetField(fieldIds.TradableInstrumentId, value); }
        }

        public int QuoteRouteId
        {
            get { return (int)this.GetField(fieldIds.RouteId); }
            set { this.SetField(fieldIds.RouteId, value); }
        }

        public AlertType Type
        {
            get { return (AlertType)(byte)this.GetField(fieldIds.FieldAlertType); }
            set { this.SetField(fieldIds.FieldAlertType, (byte)(int)value); }
        }

        public AlertCondition Condition
        {
            get { return (AlertCondition)(byte)this.GetField(fieldIds.FieldAlertCondition); }
            set { this.SetField(fieldIds.FieldAlertCondition, (byte)(int)value); }
        }

        public double Threshold
        {
            get { return (double)this.GetField(fieldIds.FieldAlertValue); }
            set { this.SetField(fieldIds.FieldAlertValue, value); }
        }

        public AlertImportance Importance
        {
            get { return (AlertImportance)(byte)this.GetField(fieldIds.FieldAlertImportance); }
            set { this.SetField(fieldIds.FieldAlertImportance, (byte)(int)value); }
        }

        public AlertAfterExecuteAction AfterExecuteAction
        {
            get { return (AlertAfterExecuteAction)(byte)this.GetField(fieldIds.FieldAlertAfterExecute); }
            set { this.SetField(fieldIds.FieldAlertAfterExecute, (byte)(int)value); }
        }

        public AlertAction Action
        {
            get { return (AlertAction)(byte)this.GetField(fieldIds.FieldAlertAction); }
            set { this.SetField(fieldIds.FieldAlertAction, (byte)(int)value); }
        }

        public AlertNotification Notification
        {
            get { return (AlertNotification)(int)this.GetField(fieldIds.FieldAlertNotification); }
            set { this.SetField(fieldIds.FieldAlertNotification, (int)value); }
        }

        public string Comment
        {
            get { return (string)this.GetField(fieldIds.Text); }
            set { this.SetField(fieldIds.Text, value); }
        }

        public DateTime CreatedAt
        {
            get { return (DateTime)this.GetField(fieldIds.Date); }
            set { this.SetField(fieldIds.Date, value); }
        }

        public OrderEntryMessage Order
        {
            get
            {
                return Fields.GetFirstGroup<OrderEntryMessage>(1);
            }
            set
            {
                // Setting Order adds a group rather than replacing one, so setting it twice keeps
                // both groups, and the getter returns only the first.
                Fields.AddGroup(value);
            }
        }

        protected AlertMessageBase()
        {
        }

        protected AlertMessageBase(FieldSet fieldSet) : base(fieldSet)
        {
        }


        /// <summary>
        /// The order the alert places, as the terminal's order (Alerts.Handlers.cs).
        /// </summary>
        partial void SetTradableInfo(AlertMessage alertMessage);

        public virtual AlertMessage GenerateAlertMessage()
        {
            var alertMessage = new AlertMessage();

            alertMessage.InstrumentId = TradableId;
            alertMessage.RouteId = QuoteRouteId;
            alertMessage.Type = Type;
            alertMessage.Condition = Condition;
            alertMessage.Value = Threshold;
            alertMessage.Importance = Importance;
            alertMessage.AfterExecuteAction = AfterExecuteAction;
            alertMessage.Action = Action;
            alertMessage.Notification = Notification;
            alertMessage.MessageText = Comment;
            alertMessage.Expiration = CreatedAt;
            this.SetTradableInfo(alertMessage);
            // The null-conditional calls leave the order tradable id, level id and account id as
            // null when there is no order group.
            alertMessage.BasketTradableId = Order?.GetTradableId();
            alertMessage.BasketRouteId = Order?.GetLevelId();
            alertMessage.BasketNote = Order?.GetAccountId().ToString();

            return alertMessage;
        }
    }

    internal class TriggeredAlertMessage : AlertMessageBase
    {
        public long AlertId
        {
            get { return (long)this.GetField(fieldIds.FieldAlertId); }
            set { this.SetField(fieldIds.FieldAlertId, value); }
        }

        public AlertEvent? Event
        {
            get
            {
                // The event is optional on the wire; an absent field is passed on as a null event,
                // not as a default enum value.
                var value = (byte?) this.GetField(fieldIds.FieldAlertEvent);
                if (value == null)
                    return null;
                return (AlertEvent) value.GetValueOrDefault();
            }
        }

        public AlertState State
        {
            get { return (AlertState)(byte)this.GetField(fieldIds.FieldAlertStatus); }
        }

        public TriggeredAlertMessage(FieldSet fieldSet) : base(fieldSet)
        {
            Code = 483;
        }

        public override AlertMessage GenerateAlertMessage()
        {
            var alertMessage = base.GenerateAlertMessage();

            alertMessage.AlertId = AlertId;
            alertMessage.Event = Event;
            alertMessage.State = State;
            
            return alertMessage;
        }
    }

    /// <summary>
    /// The terminal's alert requests on the wire: a new alert (484) or a change of one (485) with the
    /// alert's fields in the account the request names, and a command on an alert (486). Null for
    /// any other request.
    /// </summary>
    internal class AlertRequestMessage : AlertMessageBase
    {
        private AlertRequestMessage(int code, AlertMessage alert, string accountId)
        {
            Code = code;
            if (code == ReplaceAlertMessage)
                SetField(fieldIds.FieldAlertId, alert.AlertId);
            if (int.TryParse(accountId, out int account))
                SetField(fieldIds.AccountId, account);
            TradableId = alert.InstrumentId;
            QuoteRouteId = alert.RouteId;
            Type = alert.Type;
            Condition = alert.Condition;
            Threshold = alert.Value;
            Importance = alert.Importance;
            AfterExecuteAction = alert.AfterExecuteAction;
            Action = alert.Action;
            Notification = alert.Notification;
            Comment = alert.MessageText ?? string.Empty;
            CreatedAt = alert.Expiration;
        }

        public static TradeMessageBase From(Connections.TerminalMessage message)
        {
            switch (message)
            {
                case Connections.AlertRaisedMessage raised:
                    return new AlertRequestMessage(CreateAlertMessage, raised.Message, raised.AccountId);
                case Connections.AlertChangedMessage changed:
                    return new AlertRequestMessage(ReplaceAlertMessage, changed.Message, changed.AccountId);
                case Connections.AlertCancelCommand command:
                    return new AlertCommandMessage { AlertId = command.AlertId, Command = command.Command };
            }
            return null;
        }
    }

    internal partial class AlertCommandMessage : TradeMessageBase
    {
        public long AlertId
        {
            get { return (long)this.GetField(fieldIds.FieldAlertId); }
            set { this.SetField(fieldIds.FieldAlertId, value); }
        }

        public AlertCommand Command
        {
            // The setter stores a byte, so the getter unboxes that byte before the cast.
            get { return (AlertCommand)(byte)this.GetField(fieldIds.FieldAlertCommand); }
            set { this.SetField(fieldIds.FieldAlertCommand, (byte)(int)value); }
        }

        public AlertCommandMessage()
        {
            Code = 486;
        }

    }
}
