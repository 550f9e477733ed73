using System;
using System.Collections.Generic;
using FieldModel;
using App.Messaging;
using com.TalnoNor.Trading.cache;
using Messages3;
using ReferenceModels;
using LorbeVik.Cache.Instruments;
using HistoryData;
using Helpers;
using Messages2;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace TalnoNor.Messages
{
    internal class UserRequest : TradeMessageBase
    {
        public int UserId
        {
            get
            {
                // A missing ClientId field reads as 0 instead of throwing.
                if (!HasField(FieldTags.ClientId))
                {
                    return 0;
                }

                return (int)GetField(FieldTags.ClientId);
            }
            set
            {
                SetField(FieldTags.ClientId, value);
            }
        }

        private UserRequest()
            : this(new FieldSet())
        {
        }

        private UserRequest(FieldSet fieldSet)
            : base(fieldSet)
        {
            this.Code = 507;
        }

        internal static void ProcessUserId(MessageProcessor2 processor, FixMessage message)
        {
            UserRequest request = new UserRequest();

            // Int32.Parse throws if the FIX user id is missing or not an integer, and nothing is
            // forwarded in that case.
            request.UserId = Int32.Parse(message.GetUserId());

            processor.Dispatcher.Forward<UserMessage>(request, message);
        }
    }

    internal class OrderRequest2 : TradeMessageBase
    {
        public OrderRequest2()
            : this(new FieldSet())
        {
        }

        public OrderRequest2(FieldSet fieldSet)
            : base(fieldSet)
        {
            this.Code = 47;
        }

        public long GetOrderId()
        {
            return (long)GetField(FieldTags.OrderId);
        }

        public void SetOrderId(long orderId)
        {
            SetField(FieldTags.OrderId, orderId);
        }

        public string GetComment()
        {
            return (string)GetField(FieldTags.Comment);
        }

        public void SetComment(string comment)
        {
            SetField(FieldTags.Comment, comment);
        }

        public int GetSide()
        {
            return OrderEntryMessage.ToSideCode((byte)GetField(FieldTags.Side));
        }

        public void SetSide(int type)
        {
            byte code = OrderEntryMessage.ToSideByte(type);
            SetField(FieldTags.Side, code);
        }

        public int GetOrderType()
        {
            return OrderEntryMessage.ToOrderTypeCode((byte)GetField(FieldTags.OrderType));
        }

        public void SetOrderType(int type)
        {
            byte code = OrderEntryMessage.ToOrderTypeByte(type);
            SetField(FieldTags.OrderType, code);
        }

        public void SetLimitPrice(double price)
        {
            SetField(FieldTags.Price, price);
        }

        public double GetStopPrice()
        {
            return (double)GetField(FieldTags.StopPrice);
        }

        public void SetStopPrice(double price)
        {
            SetField(FieldTags.StopPrice, price);
        }

        public void SetExpireTime(System.DateTime time)
        {
            SetField(FieldTags.ExpireTime, time);
        }

        public double GetAmount()
        {
            return (double)GetField(FieldTags.Amount);
        }

        public void SetAmount(double amount)
        {
            SetField(FieldTags.Amount, amount);
        }

        public double GetDisclosedQty()
        {
            return (double)GetField(FieldTags.DisclosedQty);
        }

        public void SetDisclosedQty(double disclosedQty)
        {
            SetField(FieldTags.DisclosedQty, disclosedQty);
        }

        public int GetValidity()
        {
            return OrderEntryMessage.ToValidityCode((byte)GetField(FieldTags.Validity));
        }

        public void SetValidity(int validity)
        {
            byte code = OrderEntryMessage.ToValidityByte(validity);
            SetField(FieldTags.Validity, code);
        }

        public int GetOnBehalfId()
        {
            return (int)GetField(FieldTags.OnBehalfId);
        }

        public void SetOnBehalfId(int onBehalfId)
        {
            SetField(FieldTags.OnBehalfId, onBehalfId);
        }

        public long GetId()
        {
            return (long)GetField(FieldTags.Id);
        }

        public void SetId(long id)
        {
            SetField(FieldTags.Id, id);
        }

        public int GetPortfolioId()
        {
            return (int)GetField(FieldTags.PortfolioId);
        }

        public void SetPortfolioId(int id)
        {
            SetField(FieldTags.PortfolioId, id);
        }

        public int GetAccountId()
        {
            return (int)GetField(FieldTags.AccountId);
        }

        public void SetAccountId(int id)
        {
            SetField(FieldTags.AccountId, id);
        }

        public int GetInstrumentId()
        {
            return (int)GetField(FieldTags.InstrumentId);
        }

        public void SetInstrumentId(int id)
        {
            SetField(FieldTags.InstrumentId, id);
        }

        public ProductType GetProductType()
        {
            return (ProductType)GetField(FieldTags.ProductType);
        }

        public void SetProductType(ProductType type)
        {
            // Stored as a byte, but the getter unboxes straight to ProductType. That unbox
            // succeeds only if the enum's underlying type is byte.
            SetField(FieldTags.ProductType, (byte)type);
        }

        public void SetUserId(long userId)
        {
            SetField(FieldTags.UserId, userId);
        }

        public void SetReceivedBy(int receivedBy)
        {
            SetField(FieldTags.ReceivedBy, receivedBy);
        }
    }

    internal class OwnerFieldsRequest : TradeMessageBase
    {
        public OwnerFieldsRequest()
            : this(new FieldSet())
        {
        }

        public OwnerFieldsRequest(FieldSet fieldSet)
            : base(fieldSet)
        {
            this.Code = 459;
        }

        public void SetOwnerType(int ownerType)
        {
            SetField(FieldTags.OwnerType, ownerType);
        }

        public void SetOwnerId(long id)
        {
            SetField(FieldTags.OwnerId, id);
        }

        /// <summary>
        /// Each entry adds its own group of type 54 holding a name and value pair. Calling the
        /// method again appends more groups and does not replace the earlier ones.
        /// </summary>
        public void SetExternalFields(Dictionary<string, string> externalFields)
        {
            foreach (KeyValuePair<string, string> keyValuePair in externalFields)
            {
                // A null dictionary throws here, and an empty one adds no groups.
                FieldSet group = new FieldSet(54);

                group.SetString(FieldTags.FieldName, keyValuePair.Key);
                group.SetString(FieldTags.FieldValue, keyValuePair.Value);

                Fields.AddGroup(group);
            }
        }
    }

    internal class BrokerResponseRequest : TradeMessageBase
    {
        public BrokerResponseRequest()
            : this(new FieldSet())
        {
        }

        public BrokerResponseRequest(FieldSet fieldSet)
            : base(fieldSet)
        {
            this.Code = 470;
            SetDefaults();
        }

        /// <summary>
        /// The order id travels in the OwnerId tag and the broker text in FieldValue.
        /// </summary>
        public long OrderId
        {
            get
            {
                return (long)GetField(FieldTags.OwnerId);
            }

            set
            {
                SetField(FieldTags.OwnerId, value);
            }
        }

        public string BrokerText
        {
            get
            {
                return GetField(FieldTags.FieldValue) as string;
            }

            set
            {
                SetField(FieldTags.FieldValue, value);
            }
        }

        /// <summary>
        /// Reads through fields.GetLong, not GetField, and has no setter. Its value comes from
        /// SetDefaults in the constructor.
        /// </summary>
        public long RequestNumber
        {
            get
            {
                return fields.GetLong(FieldTags.RequestId);
            }
        }

        public int StatusCode
        {
            set
            {
                SetField(FieldTags.StatusCode, value);
            }
        }

        public ResponseStatus ResponseResult
        {
            set
            {
                SetField(FieldTags.ResponseResult, (byte)value);
            }
        }

        public static void HandleBrokerResponse(MessageProcessor2 processor, BrokerResponseMessage brokerResponseMessage)
        {
            long idRequest;

            // The broker message id must parse as a long because it becomes the owner id of the
            // outgoing request. If it doesn't parse, the error is logged and nothing is sent, and
            // the broker message's success and error fields are left untouched.
            if (!long.TryParse(brokerResponseMessage.GetMessageId(), out idRequest))
            {
                Utils.LogError("Can't parse message input message id: " + brokerResponseMessage.GetMessageId());
                return;
            }

            BrokerResponseRequest request = new BrokerResponseRequest();
            // The request number is read before any field is set, so it is whatever SetDefaults
            // placed in the new message. The same value goes out as the status code and is matched
            // against the reply below.
            long requestNumber = request.RequestNumber;

            request.OrderId = idRequest;
            request.BrokerText = brokerResponseMessage.GetText();
            request.StatusCode = (int)requestNumber;
            request.ResponseResult = brokerResponseMessage.GetResult();

            // The request is sent before the matcher is dispatched, so a fast reply has to be
            // picked up by the wait that follows.
            processor.Send(request);

            OrderMatcher matcher = new OrderMatcher();
            matcher.ReferenceId = requestNumber;
            // Blocks for a reply to the request number read earlier, with a timeout of 10000 and a
            // second argument of 25. An EmptyMessage counts as success, a BusinessReject carries
            // its comment as the error, and anything else, including no reply, is reported as a
            // timeout.
            processor.Dispatcher.SendAndWait(matcher, 10000, 25);

            if (matcher.ResultMessage is EmptyMessage)
            {
                ((BrokerResponseWriter)brokerResponseMessage).SetSuccess(true);
            }

            else if (matcher.ResultMessage is BusinessReject)
            {
                ((BrokerResponseWriter)brokerResponseMessage).SetSuccess(false);
                ((BrokerResponseWriter)brokerResponseMessage).SetError(((BusinessReject)matcher.ResultMessage).GetComment());
            }

            else
            {
                ((BrokerResponseWriter)brokerResponseMessage).SetSuccess(false);
                ((BrokerResponseWriter)brokerResponseMessage).SetError("Timout");
            }
        }
    }

    internal class BrokerInfoRequest : TradeMessageBase
    {
        public BrokerInfoRequest()
            : this(new FieldSet())
        {
        }

        public BrokerInfoRequest(FieldSet fieldSet)
            : base(fieldSet)
        {
            this.Code = 458;
        }

        public void SetName(string name)
        {
            SetField(FieldTags.Name, name);
        }

        public void SetBrokerName(string brokerName)
        {
            SetField(FieldTags.BrokerName, brokerName);
        }

        public void SetCurrencyId(int currencyId)
        {
            SetField(FieldTags.CurrencyId, currencyId);
        }

        public void SetDescription(string description)
        {
            SetField(FieldTags.Description, description);
        }

        public void SetExtName(string extName)
        {
            SetField(FieldTags.ExtName, extName);
        }

        public void SetStatus(int status)
        {
            SetField(FieldTags.Status, status);
        }

        public void SetMode(int mode)
        {
            SetField(FieldTags.Mode, mode);
        }

        public void SetEquity(double equity)
        {
            SetField(FieldTags.Equity, equity);
        }

        public void SetType(byte type)
        {
            SetField(FieldTags.Type, type);
        }

        public void SetUserId(int userId)
        {
            SetField(FieldTags.ClientId, userId);
        }

        public void AddRuleEntryGroup(AlertRequestFields ruleEntryGroup)
        {
            Fields.AddGroup(ruleEntryGroup);
        }
    }

    internal class SessionStateRequest : TradeMessageBase
    {
        public SessionStateRequest()
            : this(new FieldSet())
        {
        }

        public SessionStateRequest(FieldSet fieldSet)
            : base(fieldSet)
        {
            this.Code = 478;
        }

        public long SessionId
        {
            get
            {
                return fields.GetLong(FieldTags.SessionId);
            }

            set
            {
                fields.SetLong(FieldTags.SessionId, value);
            }
        }

        public Messages3.SessionState SessionState
        {
            get
            {
                return (Messages3.SessionState)fields.GetInt(FieldTags.Status);
            }

            set
            {
                fields.SetInt(FieldTags.Status, (int)value);
            }
        }
    }

    internal class HeartbeatRequest : TradeMessageBase
    {
        public HeartbeatRequest()
            : this(new FieldSet())
        {
        }

        public HeartbeatRequest(FieldSet fieldSet)
            : base(fieldSet)
        {
            this.Code = 407;
            SetDefaults();
        }
    }

    internal class SecurityDataResponse : TradeMessageBase
    {
        public SecurityDataResponse()
            : this(new FieldSet())
        {
        }

        public SecurityDataResponse(FieldSet fieldSet)
            : base(fieldSet)
        {
            this.Code = 408;
        }

        public long GetTradableId()
        {
            return Fields.GetLong(FieldTags.TradableId);
        }

        public long GetInstrumentId()
        {
            return Fields.GetLong(FieldTags.SecurityId);
        }

        public string GetSymbol()
        {
            return Fields.GetString(FieldTags.Name);
        }

        public byte[] GetPayload()
        {
            return Fields.GetBytes(FieldTags.Payload);
        }
    }

    internal class ClientNumberRequest : TradeMessageBase
    {
        public ClientNumberRequest()
            : this(new FieldSet())
        {
        }

        public ClientNumberRequest(FieldSet fieldSet)
            : base(fieldSet)
        {
            this.Code = 489;
        }

        /// <summary>
        /// The setter stores a long, so a non-numeric string throws FormatException from
        /// Convert.ToInt64. The getter returns the stored number as text and throws
        /// NullReferenceException if the field is absent.
        /// </summary>
        public string ClientNumber
        {
            get
            {
                // ToString on a missing field throws, so the field must be set before this is
                // read.
                return GetField(FieldTags.Number).ToString();
            }

            set
            {
                SetField(FieldTags.Number, Convert.ToInt64(value));
            }
        }

        public int Position
        {
            get
            {
                return (int)GetField(FieldTags.AccountId);
            }

            set
            {
                SetField(FieldTags.AccountId, value);
            }
        }

        internal static void HandleClientNumber(MessageProcessor2 processor, ClientNumberMessage message)
        {
            ClientNumberRequest request = new ClientNumberRequest
            {
                ClientNumber = message.GetClientNumber(),
                Position = message.GetPosition()
            };

            processor.Dispatcher.Forward<ClientNumberHandler>(request, message);
        }
    }

    internal class QuoteHistoryRequest : TradeMessageBase
    {
        public QuoteHistoryRequest()
            : this(new FieldSet())
        {
        }

        public QuoteHistoryRequest(FieldSet fieldSet)
            : base(fieldSet)
        {
            this.Code = 404;
        }

        public bool IsActive()
        {
            // A missing Active field reads as false.
            return fields.GetNullableBool(FieldTags.Active).GetValueOrDefault();
        }

        public bool IsTradable()
        {
            return fields.GetBool(FieldTags.Tradable);
        }

        public List<HistoryBarItem> GetBars(int period, int historyType, bool addInvalidBars = false)
        {
            // Ticks are read from repeating group 23. Each tick becomes at most one bar, and bars
            // come out in the same order as the groups.
            List<TickFields> ticks = fields.GetGroups<TickFields>(23);
            List<HistoryBarItem> bars = new List<HistoryBarItem>();
            int barIndex = 0;
            DateTime lowerBound = DateTime.MinValue;
            DateTime upperBound = DateTime.MaxValue;

            foreach (TickFields tick in ticks)
            {
                DateTime time = tick.GetTradeTime();
                double? bid = tick.GetBidPrice();
                double? ask = tick.GetAskPrice();
                double? last = tick.GetLastPrice();
                double? open = tick.GetOpenPrice();
                double? high = tick.GetHighPrice();
                double? low = tick.GetLowPrice();
                double? settle = tick.GetSettlePrice();
                double? minPrice = tick.GetMinPrice();
                double? pointSize = tick.GetPointSize();
                double? maxPrice = tick.GetMaxPrice();
                long volume = tick.GetVolume();
                byte? side = tick.GetSide();

                // Both bounds are fixed at the DateTime extremes, so only a tick stamped exactly
                // MinValue or MaxValue is skipped.
                if (time <= lowerBound || time >= upperBound)
                {
                    continue;
                }

                // The bar layout is slot 0 for time in ticks, slots 1 to 5 for prices or volume,
                // and slot 6 for the volume or count. When a historyType matches no branch, slots
                // 0 to 5 stay at 0.
                double[] values = new double[7];
                long positiveVolume = volume > 0L ? volume : 0L;

                // A period of 0 gives one bar per tick with a count of 1 in slot 6. Any other
                // period fills slot 6 with the tick's volume clamped at zero, so a volume of -5
                // becomes 0.
                if (period == 0)
                {
                    if (historyType == 1 || historyType == 1000)
                    {
                        values[0] = time.Ticks;
                        values[1] = settle.GetValueOrDefault(double.NaN);
                        values[2] = high.GetValueOrDefault(double.NaN);
                        values[3] = double.NaN;
                        // Unlike the neighbouring slots this one uses .Value, so a tick with no
                        // low price or no min price throws InvalidOperationException here and no
                        // NaN is substituted.
                        values[4] = low.Value;
                        values[5] = minPrice.Value;
                    }
                    else if (historyType == 4)
                    {
                        values[0] = time.Ticks;
                        values[1] = pointSize.GetValueOrDefault(double.NaN);
                        values[2] = pointSize.GetValueOrDefault(double.NaN);
                        values[3] = double.NaN;
                        values[4] = double.NaN;
                        // The max price uses .Value, so it must be present on every tick when
                        // historyType is 4 and period is 0.
                        values[5] = maxPrice.Value;
                    }

                    values[6] = 1d;
                }
                else
                {
                    if (historyType == 0 || historyType == 1 || historyType == 4 || historyType == 1000)
                    {
                        values[0] = time.Ticks;
                        values[1] = bid.GetValueOrDefault(double.NaN);
                        values[2] = open.GetValueOrDefault(double.NaN);
                        values[3] = ask.GetValueOrDefault(double.NaN);
                        values[4] = last.GetValueOrDefault(double.NaN);
                        // For historyType 4 slot 5 carries the max price, with NaN when it is
                        // missing. Every other matching type puts the clamped volume there.
                        values[5] = historyType == 4 ? maxPrice.GetValueOrDefault(double.NaN) : positiveVolume;
                    }

                    values[6] = positiveVolume;
                }

                HistoryBarItem bar = period == 0
                    ? new HistoryBarItemExtended(time.Ticks, values, period, barIndex)
                    : new HistoryBarItem(time.Ticks, values, period, barIndex);

                if (side.HasValue)
                {
                    // A signed side splits into magnitude and sign. A raw byte of 0xFE reads as
                    // -2, which gives MainType 2 and IsNegative true. A raw 0x80 reads as -128,
                    // and its absolute value overflows sbyte, so Math.Abs throws
                    // OverflowException.
                    bar.MainType = (MainTypes)(byte)Math.Abs((sbyte)side.Value);
                    bar.IsNegative = (sbyte)side.Value < 0;
                }

                if (historyType == 4)
                {
                    byte? status = tick.GetStatusCode();
                    // A missing status code maps to 255. Every other history type gets -1 instead,
                    // so the two cases stay distinguishable.
                    bar.AggressorFlag = (Quote3Message.AgressorFlagType)(status.HasValue ? status.Value : 255);
                    bar.Kind = tick.GetKind();
                }
                else
                {
                    bar.AggressorFlag = unchecked((Quote3Message.AgressorFlagType)(-1));
                }

                short? decimals = tick.GetDecimals();
                bar.Decimals = decimals.HasValue ? (int?)decimals.Value : null;
                bar.Sequence = tick.GetSequence().GetValueOrDefault();

                // Bars that fail IsValid are dropped unless addInvalidBars is set, so the returned
                // list can be shorter than the tick group.
                if (bar.IsValid() || addInvalidBars)
                {
                    bars.Add(bar);
                }
            }

            return bars;
        }
    }

    internal class SecurityDataExtendedResponse : SecurityDataResponse
    {
        public SecurityDataExtendedResponse()
            : this(new FieldSet())
        {
        }

        public SecurityDataExtendedResponse(FieldSet fieldSet)
            : base(fieldSet)
        {
            this.Code = 406;
        }
    }

    internal class InstrumentUpdateRequest : TradeMessageBase
    {
        public InstrumentUpdateRequest()
            : this(new FieldSet())
        {
        }

        public InstrumentUpdateRequest(FieldSet fieldSet)
            : base(fieldSet)
        {
            this.Code = 403;
            SetDefaults();
        }

        public DateTime StartTime
        {
            get
            {
                if (!HasField(FieldTags.StartTime))
                {
                    return DateTime.MinValue;
                }

                return (DateTime)GetField(FieldTags.StartTime);
            }

            set
            {
                SetField(FieldTags.StartTime, value);
            }
        }

        public DateTime EndTime
        {
            get
            {
                if (!HasField(FieldTags.EndTime))
                {
                    return DateTime.MinValue;
                }

                return (DateTime)GetField(FieldTags.EndTime);
            }

            set
            {
                SetField(FieldTags.EndTime, value);
            }
        }

        /// <summary>
        /// This property is stored under the PortfolioId tag, and TradableId, QuoteRouteId and
        /// AccountNumber below are also stored under tags with other names. Readers of the field
        /// set must use the same tags.
        /// </summary>
        public int InstrumentId
        {
            get
            {
                if (!HasField(FieldTags.PortfolioId))
                {
                    return 0;
                }

                return (int)GetField(FieldTags.PortfolioId);
            }

            set
            {
                SetField(FieldTags.PortfolioId, value);
            }
        }

        public long TradableId
        {
            get
            {
                if (!HasField(FieldTags.Number))
                {
                    return 0L;
                }

                return (long)GetField(FieldTags.Number);
            }

            set
            {
                SetField(FieldTags.Number, value);
            }
        }

        public int QuoteRouteId
        {
            get
            {
                if (!HasField(FieldTags.AccountId))
                {
                    return 0;
                }

                return (int)GetField(FieldTags.AccountId);
            }

            set
            {
                SetField(FieldTags.AccountId, value);
            }
        }

        public string ExchangeCode
        {
            get
            {
                return GetField(FieldTags.ExchangeCode) as string;
            }

            set
            {
                SetField(FieldTags.ExchangeCode, value);
            }
        }

        public int AccountNumber
        {
            get
            {
                if (!HasField(FieldTags.InstrumentId))
                {
                    return 0;
                }

                return (int)GetField(FieldTags.InstrumentId);
            }

            set
            {
                SetField(FieldTags.InstrumentId, value);
            }
        }

        public byte Channel
        {
            get
            {
                if (!HasField(FieldTags.Channel))
                {
                    return 0;
                }

                return (byte)GetField(FieldTags.Channel);
            }

            set
            {
                SetField(FieldTags.Channel, value);
            }
        }

        public short Flags
        {
            get
            {
                if (!HasField(FieldTags.Flags))
                {
                    return 0;
                }

                return (short)GetField(FieldTags.Flags);
            }

            set
            {
                SetField(FieldTags.Flags, value);
            }
        }

        public int Mode
        {
            get
            {
                if (!HasField(FieldTags.Mode))
                {
                    return 0;
                }

                return (int)GetField(FieldTags.Mode);
            }

            set
            {
                SetField(FieldTags.Mode, value);
            }
        }

        public int ClientId
        {
            get
            {
                if (!HasField(FieldTags.ClientId))
                {
                    return 0;
                }

                return (int)GetField(FieldTags.ClientId);
            }

            set
            {
                SetField(FieldTags.ClientId, value);
            }
        }

        public int Tradability
        {
            get
            {
                if (!HasField(FieldTags.Tradability))
                {
                    return 0;
                }

                return (int)GetField(FieldTags.Tradability);
            }

            set
            {
                SetField(FieldTags.Tradability, value);
            }
        }

        public byte Level
        {
            get
            {
                if (!HasField(FieldTags.Level))
                {
                    return 0;
                }

                return (byte)GetField(FieldTags.Level);
            }

            set
            {
                SetField(FieldTags.Level, value);
            }
        }

        public static InstrumentUpdateRequest FromMessage(TradeRecord message, MessageProcessor parent)
        {
            InstrumentUpdateRequest request = new InstrumentUpdateRequest();

            // A value of 0 means unset, so the time field stays absent. The getter then returns
            // DateTime.MinValue.
            if (message.StartedAt != 0L)
            {
                request.StartTime = new DateTime(message.StartedAt);
            }

            if (message.EndedAt != 0L)
            {
                request.EndTime = new DateTime(message.EndedAt);
            }

            if (message.Instrument != null)
            {
                InstrumentDescription description = message.Instrument;

                // Continuous instruments are addressed by InstrumentId and all others by
                // TradableId, and only one of the two is ever set. Convert throws if the id does
                // not fit in the target type.
                if (description.IsContiniouse)
                {
                    request.InstrumentId = Convert.ToInt32(description.InstrumentId);
                }

                else
                {
                    request.TradableId = Convert.ToInt64(description.TradableId);
                }

                request.QuoteRouteId = description.QuoteRouteId;
            }

            if (!string.IsNullOrEmpty(message.Symbol))
            {
                request.ExchangeCode = message.Symbol;
            }

            // The comment and note are used only when they parse as an int. Text that doesn't
            // parse leaves the AccountNumber or ClientId field absent, and the getter then reads
            // it as 0.
            if (!string.IsNullOrEmpty(message.Comment))
            {
                int accountNumber;

                if (Int32.TryParse(message.Comment, out accountNumber))
                {
                    request.AccountNumber = accountNumber;
                }
            }

            // These casts truncate without a check. A precision of 300 becomes channel 44.
            request.Channel = (byte)message.Precision;
            request.Flags = (short)message.Quantity;
            request.Mode = 4;

            if (!string.IsNullOrEmpty(message.Note))
            {
                int clientId;

                if (Int32.TryParse(message.Note, out clientId))
                {
                    request.ClientId = clientId;
                }
            }

            // The request id is assigned after the content fields are set and before Tradability
            // and Level.
            request.AssignRequestId();

            // Tradability is set only for series that are not closed. For a closed one the field
            // stays absent and the getter reads it as 0.
            if (!message.IsClosed)
            {
                request.Tradability = CandleSeries.DefaultTradability;
            }

            request.Level = (byte)(int)message.Category;

            return request;
        }
    }

    internal class InformationReport : TradeMessageBase
    {
        public InformationReport()
            : this(new FieldSet())
        {
        }

        public InformationReport(FieldSet fieldSet)
            : base(fieldSet)
        {
            this.Code = 450;
        }

        public void SetMessageType(ReportLevel messageType)
        {
            // The level is stored in serialized form, not as the raw enum value.
            SetField(FieldTags.MessageType, EnumSerializer.Serialize<ReportLevel>(messageType));
        }

        public void SetContent(List<string> content)
        {
            SetField(FieldTags.Content, content);
        }

        public void SetTimestamp()
        {
            // Stamped when the report is built, not taken from the incoming message.
            SetField(FieldTags.Timestamp, Utils.GetCurrentTime());
        }

        public static void HandleInformation(MessageProcessor2 processor, InformationMessage informationMessage)
        {
            InformationReport report = new InformationReport();

            report.SetMessageType(informationMessage.GetLevel());
            report.SetContent(informationMessage.GetContent());
            report.SetTimestamp();

            processor.Send(report);
        }
    }
}
