using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.Alerts;
using com.TalnoNor.Trading.cache;
using App.Messaging;
using FieldModel;
using HistoryData;
using InstrumentModels;
using Messages2;
using Messages3;
using SelviFen.Messages;
using __nace610bb5dc23c8bbc321a66;

namespace TalnoNor.Messages
{
    internal class QuoteSnapshot : FieldSet
    {
        public double Price
        {
            get { return GetDouble(Schema.dkh); }
            set { SetDouble(Schema.dkh, value); }
        }

        public DateTime Timestamp
        {
            get { return GetDateTime(Schema.ciq); }
            set { SetDateTime(Schema.ciq, value); }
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
            get { return GetDouble(Schema.dkh); }
            set { SetDouble(Schema.dkh, value); }
        }

        public DateTime Timestamp
        {
            get { return GetDateTime(Schema.ciq); }
            set { SetDateTime(Schema.ciq, value); }
        }

        public long Volume
        {
            get { return GetLong(Schema.dhl); }
            set { SetLong(Schema.dhl, value); }
        }

        public int QuoteRouteId
        {
            get { return GetInt(Schema.cll); }
            set { SetInt(Schema.cll, value); }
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
            return GetString(Schema.cja);
        }

        public DateTime GetCreatedAt()
        {
            return GetDateTime(Schema.ckl);
        }

        public DateTime GetExpiresAt()
        {
            return GetDateTime(Schema.cty);
        }

        public string GetCode()
        {
            return GetString(Schema.crj);
        }

        public long GetQuantity()
        {
            return GetLong(Schema.cpy);
        }

        public int GetStatus()
        {
            return GetInt(Schema.ctz);
        }

        public bool IsActive()
        {
            return GetBool(Schema.cua);
        }
    }

    internal class TickFields : FieldSet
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
            return GetDateTime(Schema.cqk);
        }

        public byte? GetPriority()
        {
            return GetNullableByte(Schema.cjh);
        }

        public double? GetBidPrice()
        {
            return GetNullableDouble(Schema.cpo);
        }

        public double? GetAskPrice()
        {
            return GetNullableDouble(Schema.cpp);
        }

        public double? GetLastPrice()
        {
            return GetNullableDouble(Schema.cpq);
        }

        public double? GetOpenPrice()
        {
            return GetNullableDouble(Schema.cnl);
        }

        public double? GetClosePrice()
        {
            return GetNullableDouble(Schema.cza);
        }

        public double? GetHighPrice()
        {
            return GetNullableDouble(Schema.cpl);
        }

        public double? GetLowPrice()
        {
            // The double field is preferred; the integer field is a fallback, and null means
            // neither is present.
            if (HasField(Schema.cyn))
                return GetDouble(Schema.cyn);
            if (HasField(Schema.cpn))
                return GetInt(Schema.cpn);
            return null;
        }

        public double? GetSettlePrice()
        {
            // This is not a nullable read, so the result is never null, even though the return
            // type allows it.
            return GetDouble(Schema.cpk);
        }

        public double? GetMinPrice()
        {
            if (HasField(Schema.cym))
                return GetDouble(Schema.cym);
            if (HasField(Schema.cpm))
                return GetInt(Schema.cpm);
            return null;
        }

        public double? GetPointSize()
        {
            return GetNullableDouble(Schema.cir);
        }

        /// <summary>
        /// The fallback reads cpy as a long, where the other two price getters fall back to an int
        /// field.
        /// </summary>
        public double? GetMaxPrice()
        {
            if (HasField(Schema.cyl))
                return GetDouble(Schema.cyl);
            if (HasField(Schema.cpy))
                return GetLong(Schema.cpy);
            return null;
        }

        public byte? GetSide()
        {
            return GetNullableByte(Schema.cwv);
        }

        public long GetVolume()
        {
            return GetLong(Schema.cyd);
        }

        public byte? GetStatusCode()
        {
            return GetNullableByte(Schema.ckf);
        }

        public PositionKind? GetKind()
        {
            if (
                HasField(Schema.ddf))
                return new PositionKind(GetInt(Schema.ddf));
            return null;
        }

        public short? GetDecimals()
        {
            return GetNullableShort(Schema.dku);
        }

        public long? GetSequence()
        {
            return GetNullableLong(Schema.dkv);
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
            SetValue(Schema.cja, name);
        }

        public void SetDescription(string name)
        {
            SetValue(Schema.crb, name);
        }

        public void SetRestriction(int restriction)
        {
            SetValue(Schema.djn, restriction);
        }

        public void SetOverridden(bool isOverriden)
        {
            SetValue(Schema.djo, isOverriden);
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
            get { return GetInt(Schema.clp); }
            set { SetInt(Schema.clp, value); }
        }

        public int Quantity
        {
            get { return GetInt(Schema.dkg); }
            set { SetInt(Schema.dkg, value); }
        }

        public int Side
        {
            get { return OrderEntryMessage.ToOrderTypeCode(GetByte(Schema.clb)); }
            set { SetByte(Schema.clb, OrderEntryMessage.ToOrderTypeByte(value)); }
        }

        public int TimeInForce
        {
            get { return OrderEntryMessage.ToValidityCode(GetByte(Schema.clf)); }
            set { SetByte(Schema.clf, OrderEntryMessage.ToValidityByte(value)); }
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
            get { return GetNullableLong(Schema.dhl); }
            // Assigning null throws, because .Value is read before the field is set.
            set { SetLong(Schema.dhl, value.Value); }
        }

        public int? QuoteRouteId
        {
            get { return GetNullableInt(Schema.cll); }
            set { SetInt(Schema.cll, value.Value); }
        }

        public double Price
        {
            get { return GetDouble(Schema.dkh); }
            set { SetDouble(Schema.dkh, value); }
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
            get { return GetInt(Schema.clp); }
            set { SetInt(Schema.clp, value); }
        }

        public long TradableId
        {
            get { return GetLong(Schema.dhl); }
            set { SetLong(Schema.dhl, value); }
        }

        public double Amount
        {
            get { return GetDouble(Schema.cil); }
            set { SetDouble(Schema.cil, value); }
        }

        public int Side
        {
            get { return OrderEntryMessage.ToOrderTypeCode(GetByte(Schema.clb)); }
            set { SetByte(Schema.clb, OrderEntryMessage.ToOrderTypeByte(value)); }
        }

        public int Direction
        {
            get { return OrderEntryMessage.ToSideCode(GetByte(Schema.clc)); }
            set { SetByte(Schema.clc, OrderEntryMessage.ToSideByte(value)); }
        }

        public double PointSize
        {
            get { return GetDouble(Schema.cir); }
            set { SetDouble(Schema.cir, value); }
        }

        public int TimeInForce
        {
            get { return OrderEntryMessage.ToValidityCode(GetByte(Schema.clf)); }
            set { SetByte(Schema.clf, OrderEntryMessage.ToValidityByte(value)); }
        }

        public int QuoteRouteId
        {
            get { return GetInt(Schema.cll); }
            set { SetInt(Schema.cll, value); }
        }

        public DateTime Date
        {
            get { return GetDateTime(Schema.cqk); }
            set { SetDateTime(Schema.cqk, value); }
        }

        public com.TalnoNor.Trading.cache.ProductType ProductType
        {
            get { return (com.TalnoNor.Trading.cache.ProductType) GetByte(Schema.deu); }
            set { SetByte(Schema.deu, (byte) value); }
        }

        public bool IsEnabled {
            // An absent flag counts as enabled; only an explicit false disables it.
            get { return !HasField(Schema.coa) || GetBool(Schema.coa); }
            set { SetBool(Schema.coa, value); }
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
            get { return GetDateTime(Schema.ciq); }
        }
    }

    internal class NamedStatusFields : FieldSet
    {
        public NamedStatusFields() : base(77)
        {
        }

        public int StatusCode
        {
            get { return GetByte(Schema.ckf); }
        }

        public string Name
        {
            get { return GetString(Schema.cja); }
        }
    }

    internal class NodeFields : FieldSet
    {
        public NodeFields() : base(75)
        {
        }

        public string Label
        {
            get { return GetStringOrNull(Schema.cja); }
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
            return GetValueAs<List<string>>(Schema.din);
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
            return GetInt(Schema.cll);
        }

        public void SetQuoteRouteId(int id)
        {
            SetValue(Schema.cll, id);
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
            return GetString(Schema.csq);
        }

        public int GetCount()
        {
            return GetInt(Schema.cst);
        }

        public DateTime GetStartTime()
        {
            return GetDateTime(Schema.csr);
        }

        public DateTime GetEndTime()
        {
            return GetDateTime(Schema.css);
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
            return GetString(Schema.cmr);
        }

        public short GetShortCode()
        {
            return GetShort(Schema.ddd);
        }

        public string GetDescription()
        {
            return GetString(Schema.dfx);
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
            return GetLong(Schema.cik);
        }

        public int GetLotSize()
        {
            return GetInt(Schema.cje);
        }

        public int GetDecimalPlaces()
        {
            return GetInt(Schema.cjd);
        }

        public double GetLowerLimit()
        {
            return GetDouble(Schema.ckt);
        }

        public double GetUpperLimit()
        {
            return GetDouble(Schema.cku);
        }

        public double GetTheoreticalPrice()
        {
            return GetDouble(Schema.ckv);
        }

        public int GetFlags()
        {
            return GetInt(Schema.ckr);
        }

        public ReportState GetState()
        {
            return (ReportState) GetInt(Schema.cks);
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
            return GetDouble(Schema.clj);
        }

        public bool IsAutoCancel()
        {
            return GetBool(Schema.czm);
        }

        public bool IsPartialFill()
        {
            return GetBool(Schema.czn);
        }
    }

    internal class TradableRequestFields : FieldSet
    {
        public int Counter;

        public TradableRequestFields() : base(2)
        {
        }

        public TradableRequestFields(BinaryBuffer buffer) : base(2, buffer)
        {
        }

        public string GetTradableIdText()
        {
            return GetLong(Schema.dhl).ToString();
        }

        public void SetTradableId(string tradableId)
        {
            // The sign is dropped, so "-42" and "42" store the same id; text that is not a number
            // makes Convert throw.
            SetValue(Schema.dhl, Math.Abs(Convert.ToInt64(tradableId)));
        }

        public int GetQuoteRouteId()
        {
            return GetInt(Schema.cll);
        }

        public void SetQuoteRouteId(int quoteRouteId)
        {
            SetValue(Schema.cll, quoteRouteId);
        }

        public int GetRequestType()
        {
            return GetInt(Schema.cml);
        }

        public short? GetLeverage()
        {
            return GetNullableShort(Schema.cxu);
        }

        public void SetRequestType(int type)
        {
            SetValue(Schema.cml, type);
        }

        public void SetLightMode(bool light)
        {
            SetValue(Schema.cmz, light);
        }

        public void SetGroupId(int groupID)
        {
            SetValue(Schema.cov, groupID);
        }

        public int GetGroupId()
        {
            return GetInt(Schema.cov);
        }

        public void SetPriority(byte value)
        {
            SetValue(Schema.ddj, value);
        }

        public void MarkSourceConfirmed(SourceKind source)
        {
            // Only the primary source sets this flag; other sources leave the field unset.
            if (source != SourceKind.Primary) return;

            SetValue(Schema.dnh, true);
        }

        /// <summary>
        /// The target is written only for the primary source with the switch Off and a non-empty
        /// id; every other combination leaves the field unset.
        /// </summary>
        public void SubscribeTarget(string targetTradableId, SourceKind source, Switch subscribeType)
        {
            if (source != SourceKind.Primary) return;

            if (subscribeType != Switch.Off) return;

            if (string.IsNullOrEmpty(targetTradableId)) return;

            SetValue(Schema.dnk, Convert.ToInt64(targetTradableId));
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
            return GetInt(Schema.cll);
        }

        public void SetQuoteRouteId(int id)
        {
            SetValue(Schema.cll, id);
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
            return GetByte(Schema.cvt);
        }

        public string GetDescription()
        {
            return GetString(Schema.crb);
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
            SetDouble(Schema.cxo, value);
        }

        public double GetLimitPrice()
        {
            return GetDouble(Schema.cxo);
        }

        public void SetTriggered(bool value)
        {
            SetBool(Schema.con, value);
        }

        public bool? GetTriggered()
        {
            return GetNullableBool(Schema.con);
        }

        public void SetPointSize(double pointsize)
        {
            SetDouble(Schema.ciz, pointsize);
        }

        public double GetPointSize()
        {
            return GetDouble(Schema.ciz);
        }

        public void SetTickCost(double tickCost)
        {
            SetDouble(Schema.cud, tickCost);
        }

        /// <summary>
        /// A tick cost of zero, including an absent field if GetDouble yields 0, is read as 1, so
        /// callers never get a zero cost.
        /// </summary>
        public double GetTickCost()
        {
            var value = GetDouble(Schema.cud);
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

        public double? LimitPrice => GetValueAs<double?>(Schema.cxo);

        public double Margin => GetValueAs<double>(Schema.dpd);
        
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

    internal class OrderPlacementMessage : TradeMessageBase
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
            SetField(fieldIds.czc, assetId);
        }

        /// <summary>
        /// Servers whose highest known field id reaches dnd take the operation type as a short in
        /// that field; older servers take it as a byte in clc, which truncates values above 255.
        /// </summary>
        public void SetOperationType(int operationType, int serverMaxField)
        {
            if (serverMaxField >= fieldIds.dnd)
            {
                SetField(fieldIds.dnd, (short)operationType);
                return;
            }
            SetField(fieldIds.clc, (byte)operationType);
        }

        public void SetAccountId(int accountId)
        {
            SetField(fieldIds.clp, accountId);
        }

        public void SetCounterId(long counterId)
        {
            SetField(fieldIds.cue, counterId);
        }

        public void SetAmount(double amount)
        {
            SetField(fieldIds.cil, amount);
        }

        public void SetComment(string comment)
        {
            SetField(fieldIds.civ, comment);
        }

        public static void HandleOrderRequest(MessageProcessor2 processor, OrderRequestData hash)
        {
            var msg = new OrderPlacementMessage();
            // -1 stays in place when the text is empty; if parsing fails, TryParse sets the value
            // to 0, not -1.
            var accountId = -1;
            if (!string.IsNullOrEmpty(hash.AccountId()))
            {
                int.TryParse(hash.AccountId(), out accountId);
            }

            var counterId = -1L;
            if (!string.IsNullOrEmpty(hash.CounterId()))
            {
                long.TryParse(hash.CounterId(), out counterId);
            }

            // A missing comment is sent as an empty string, so the comment field is always
            // present.
            var comment = hash.CustomComment() ?? "";
            var amount = hash.Amount();
            var objectType = hash.ObjectType();
            msg.SetAccountId(accountId);
            msg.SetCounterId(counterId);
            msg.SetAmount(amount);
            msg.SetComment(comment);
            msg.SetOperationType(objectType, processor.ezb);

            // The request id is also written into a processor-defined field, so the reply can be
            // matched back to this request through ReferenceId.
            msg.SetField(processor.eze.cix, (int) msg.ReadRequestId());
            if (hash.AssetId() != null)
            {
                msg.SetAssetId((int) hash.AssetId());
            }

            // OrderNumber -1 with the request id as ReferenceId makes the matcher wait for a reply
            // to this request, not to a specific order.
            var request = new OrderMatcher
            {
                OrderNumber = -1L,
                ReferenceId = msg.ReadRequestId()
            };

            // The message is sent before the wait starts; the wait is bounded at 10 seconds, with
            // 25 passed as the third argument.
            processor.ail(msg);
            const int timeout = 10 * 1000;
            processor.eyz.afg(request, timeout, 25);
            string netMessage;

            // A reply with no result text counts as acceptance. The order id in the XML is always
            // -1, because the reply's order number is not read.
            if (request.ResultMessage != null)
            {
                if (request.ResultText == null)
                {
                    netMessage = string.Format("<?xml version=\"1.0\" encoding=\"UTF-8\"?><garrivik-response><accepted><order-id>{0}</order-id></accepted></garrivik-response>", -1);
                }
                else
                {
                    netMessage = $"<error code=\"-1\">{request.ResultText}</error>";
                }
            }
            else
            {
                // No reply within the timeout produces error code 29.
                netMessage = "<error code=\"29\">Time out.</error>";
            }
            hash.SetResponse(netMessage);
        }
    }

    internal class CrossOrderMessage : TradeMessageBase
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
            SetField(fieldIds.ciw, orderId);
        }

        public void SetCrossPrice(double crossPrice)
        {
            SetField(fieldIds.cqg, crossPrice);
        }

        public void SetCrossAmount(double amount)
        {
            SetField(fieldIds.cil, amount);
        }

        public void SetMode(int mode)
        {
            SetField(fieldIds.cqq, mode);
        }

        public static void HandleCrossRequest(MessageProcessor2 processor, CrossRequestData hash)
        {
            var msg = new CrossOrderMessage();
            // An unparsable base order id becomes 0 and is still sent.
            long.TryParse(hash.BaseOrderId(), out long baseOrderId);

            var amount = hash.Amount();
            var crossPrice = hash.CrossPrice();
            var objectType = hash.ObjectType();
            msg.SetOrderId(baseOrderId);
            msg.SetMode(objectType);
            msg.SetCrossAmount(amount);

            msg.SetField(processor.eze.cix, (int) msg.ReadRequestId());
            // The cross price is only sent when it is positive; zero or a negative value leaves
            // the field out.
            if (crossPrice > 0)
            {
                msg.SetCrossPrice(crossPrice);
            }

            // Here the message goes out before the matcher is created; the wait allows one minute.
            processor.ail(msg);

            var request = new OrderMatcher
            {
                OrderNumber = -1L,
                ReferenceId = msg.ReadRequestId()
            };

            const int timeout = 1 * 60 * 1000;
            processor.eyz.afg(request, timeout, 25);

            var reply = request.ResultMessage;
            // The reply text is built the same way as for order placement: acceptance with order
            // id -1, the server's error text with code -1, or error 29 on timeout.
            var netMessage = "";
            if (reply != null)
            {
                if (request.ResultText == null)
                {
                    netMessage = string.Format("<?xml version=\"1.0\" encoding=\"UTF-8\"?><garrivik-response><accepted><order-id>{0}</order-id></accepted></garrivik-response>", -1);
                }
                else
                {
                    netMessage = $"<error code=\"-1\">{request.ResultText}</error>";
                }
            }
            else
            {
                netMessage = "<error code=\"29\">Time out.</error>";
            }
            hash.SetResponse(netMessage);
        }
    }

    internal abstract class AlertMessageBase : TradeMessageBase
    {
        public long TradableId
        {
            // These direct casts throw if the field is missing, because GetField yields an object
            // that is unboxed to the exact type, including the byte-backed enums below.
            get { return (long)this.GetField(fieldIds.dhl); }
            set { this.SetField(fieldIds.dhl, value); }
        }

        public int QuoteRouteId
        {
            get { return (int)this.GetField(fieldIds.cll); }
            set { this.SetField(fieldIds.cll, value); }
        }

        public AlertType Type
        {
            get { return (AlertType)(byte)this.GetField(fieldIds.dlk); }
            set { this.SetField(fieldIds.dlk, (byte)(int)value); }
        }

        public AlertCondition Condition
        {
            get { return (AlertCondition)(byte)this.GetField(fieldIds.dll); }
            set { this.SetField(fieldIds.dll, (byte)(int)value); }
        }

        public double Threshold
        {
            get { return (double)this.GetField(fieldIds.dlm); }
            set { this.SetField(fieldIds.dlm, value); }
        }

        public AlertImportance Importance
        {
            get { return (AlertImportance)(byte)this.GetField(fieldIds.dln); }
            set { this.SetField(fieldIds.dln, (byte)(int)value); }
        }

        public AlertAfterExecuteAction AfterExecuteAction
        {
            get { return (AlertAfterExecuteAction)(byte)this.GetField(fieldIds.dlo); }
            set { this.SetField(fieldIds.dlo, (byte)(int)value); }
        }

        public AlertAction Action
        {
            get { return (AlertAction)(byte)this.GetField(fieldIds.dlp); }
            set { this.SetField(fieldIds.dlp, (byte)(int)value); }
        }

        public AlertNotification Notification
        {
            get { return (AlertNotification)(int)this.GetField(fieldIds.dlq); }
            set { this.SetField(fieldIds.dlq, (int)value); }
        }

        public string Comment
        {
            get { return (string)this.GetField(fieldIds.cmp); }
            set { this.SetField(fieldIds.cmp, value); }
        }

        public DateTime CreatedAt
        {
            get { return (DateTime)this.GetField(fieldIds.ciq); }
            set { this.SetField(fieldIds.ciq, value); }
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

        protected virtual void CopyFrom(AlertMessage alertMessage)
        {
            TradableId = alertMessage.GetTradableId();
            QuoteRouteId = alertMessage.GetQuoteRouteId();
            Type = alertMessage.GetAlertType();
            Condition = alertMessage.GetAlertCondition();
            Threshold = alertMessage.GetAlertValue();
            Importance = alertMessage.GetAlertImportance();
            AfterExecuteAction = alertMessage.GetAlertAfterExecuteAction();
            Action = alertMessage.GetAlertAction();
            Notification = alertMessage.GetAlertNotification();
            Comment = alertMessage.GetUserComment();
            CreatedAt = alertMessage.GetSetupTime();
            
            // Order is only set when tradable info exists; otherwise no group 1 is added, and
            // GenerateAlertMessage then finds Order null.
            if (alertMessage.GetTradableInfo() != null)
            {
                Order = OrderConverter.InnerSelvifenFieldSet(alertMessage.GetTradableInfo());
            }
        }

        public virtual AlertMessage GenerateAlertMessage()
        {
            var alertMessage = new AlertMessage();

            alertMessage.SetTradableId(TradableId);
            alertMessage.SetQuoteRouteId(QuoteRouteId);
            alertMessage.SetAlertType(Type);
            alertMessage.SetAlertCondition(Condition);
            alertMessage.SetAlertValue(Threshold);
            alertMessage.SetAlertImportance(Importance);
            alertMessage.SetAlertAfterExecuteAction(AfterExecuteAction);
            alertMessage.SetAlertAction(Action);
            alertMessage.SetAlertNotification(Notification);
            alertMessage.SetUserComment(Comment);
            alertMessage.SetSetupTime(CreatedAt);
            alertMessage.SetTradableInfo(OrderConverter.GetFixFieldSet(Order));
            // The null-conditional calls leave the order tradable id, level id and account id as
            // null when there is no order group.
            alertMessage.SetOrderTradableId(Order?.GetTradableId());
            alertMessage.SetOrderLevelId(Order?.GetLevelId());
            alertMessage.SetOrderAccountId(Order?.GetAccountId().ToString());

            return alertMessage;
        }
    }

    internal class TriggeredAlertMessage : AlertMessageBase
    {
        public long AlertId
        {
            get { return (long)this.GetField(fieldIds.dlr); }
            set { this.SetField(fieldIds.dlr, value); }
        }

        public AlertEvent? Event
        {
            get
            {
                // The event is optional on the wire; an absent field is passed on as a null event,
                // not as a default enum value.
                var value = (byte?) this.GetField(fieldIds.dls);
                if (value == null)
                    return null;
                return (AlertEvent) value.GetValueOrDefault();
            }
        }

        public AlertState State
        {
            get { return (AlertState)(byte)this.GetField(fieldIds.dlt); }
        }

        public TriggeredAlertMessage(FieldSet fieldSet) : base(fieldSet)
        {
            Code = 483;
        }

        public override AlertMessage GenerateAlertMessage()
        {
            var alertMessage = base.GenerateAlertMessage();

            alertMessage.SetAlertId(AlertId);
            alertMessage.SetAlertEvent(Event);
            alertMessage.SetAlertState(State);
            
            return alertMessage;
        }
    }

    internal class AlertCommandMessage : TradeMessageBase
    {
        public long AlertId
        {
            get { return (long)this.GetField(fieldIds.dlr); }
            set { this.SetField(fieldIds.dlr, value); }
        }

        public AlertCommand Command
        {
            // The setter stores a byte, so the getter's direct cast to AlertCommand depends on how
            // the enum unboxes from that stored byte.
            get { return (AlertCommand)this.GetField(fieldIds.dlu); }
            set { this.SetField(fieldIds.dlu, (byte)(int)value); }
        }

        public AlertCommandMessage()
        {
            Code = 486;
        }

        /// <summary>
        /// This only sends the command. It does not wait for a reply, and nothing is written back
        /// to the caller.
        /// </summary>
        internal static void SendAlertCommand(MessageProcessor2 selviFenMsgProcessor, AlertCommandData message)
        {
            var msg = new AlertCommandMessage
            {
                AlertId = message.Id,
                Command = message.AlertCommand
            };

            selviFenMsgProcessor.ail(msg);
        }
    }
}
