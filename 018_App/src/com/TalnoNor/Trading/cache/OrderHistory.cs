/*
 * Holds one order history record, built from an order details message and compared field by field
 * with other records. FromMessage gives each record an id from a static counter, finds its account
 * and instrument through the data cache, copies message fields and switches some inactive orders
 * to protective order types. The expiry, strike and put/call getters prefer the linked
 * instrument's values when they pass a threshold and otherwise return the stored ones. Account and
 * instrument objects are not serialized, so AccountStr, InstrumentStr and TradableId keep their
 * text.
 */
using System;
using System.Linq;
using App.Alerts;
using Charting;
using com.TalnoNor.Trading.util;
using OrderTypes;
using TradeHistory;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Orders;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public partial class OrderHistory : DataCacheBusinessObject
    {
        /// <summary>
        /// FromMessage post-increments this value, so the first record gets id "100" and the next
        /// "101"; being static, it is one sequence for every OrderHistory.
        /// </summary>
        public static int OrderHistoryID = 100;// Generates ids for order history

        /// <summary>
        /// The id stays empty unless FromMessage assigns it.
        /// </summary>
        public string id="";
        public string InstrumentStr;
        public string AccountStr;
        string _description;
        int FBuySell;
        DateTime FDate;
        OrderExecutionType? FEvent;
        string FMessage = "";
        string FOrderNumber ="";
        int FOrderType;
        double FQuantity;
        double FDisclosedQty;
        public int RouteId;
        private string FRoute="";
        private string FRemoteId="";
        DateTime FTime;
		DateTime FUTCDateTime;// For sorting and some older calculation. Uses UTC
        int FTimeInForce;
        int FExpYear;
        int FExpMonth;
        int FExpDay;
        double FStrikePrice;
        int FPutCall;
        string FExternalId;
        double FFilledQuantity;
        double FRemainingQuantity;
        /// <summary>
        /// After deserialization the account and instrument are null, while AccountStr,
        /// InstrumentStr and TradableId still hold the text their property setters wrote.
        /// </summary>
        [NonSerialized]
        private Account FAccount;
        [NonSerialized]
        private IInstrument FInstrument;

        public string TradableId;//:serializable(helper for Instument)

        /// <summary>
        /// Both start as NaN until FromMessage or a caller sets them.
        /// </summary>
        public double Price { get; set; } = double.NaN;
        public double StopLimit { get; set; } = double.NaN;

        private string FTraderId="";

        private string boundToOrderId = "-1";

        public string Bought { get; internal set; }
        public string Sold { get; internal set; }
        public string Exchange { get; internal set; }

        public InstrumentTypeEnum InstrumentType { get; set; } = InstrumentTypeEnum.UNKNOWN;

        public OrderHistory(DataCache2 dataCache)
            : base(dataCache)
        {
        }

        public string Description
        {
            get
            {
                // The stored description is returned only when there is no instrument or the
                // instrument's description is null or empty.
                if (string.IsNullOrEmpty(Instrument?.Description))
                {
                    return _description;
                }

                return Instrument.Description;
            }
            set { this._description = value; }
        }

        public static OrderHistory FromMessage(OrderDetailsMessage2 message, DataCache2 dataCache)
        {
            OrderHistory OH = new OrderHistory(dataCache);
            // Without a data cache the record comes back with no fields set, not even an id.
            if (dataCache == null) return OH;

            try
            {
                // The id is taken first, so a record whose later steps throw still has a counter
                // id.
                OH.id = (OrderHistoryID++).ToString();

                OH.Account = dataCache.AccountCache.FindAccount(message.Account);
                // The lookup by symbol and route is tried first; if it finds nothing, the first
                // instrument with the same tradable id is used, or null if there is none.
                OH.Instrument = dataCache.Instruments.GetInstrumentByTradableRoute(message.Symbol, message.RouteId);
                if (OH.Instrument == null)
                    OH.Instrument = dataCache.Instruments.GetInstrumentsByTradableId(message.Symbol).FirstOrDefault();
                OH.FBuySell = message.BuySell;
                OH.FDate = message.ExpireTime;
                OH.FEvent = message.ExecutionType;
                OH.FOrderNumber = message.OrderNumber;
                OH.FOrderType = message.OrderType;

                // For an inactive order that is replaceable, or whose position (found by the
                // message's Comment) is multi-contract, the type becomes its protective form:
                // 10034 becomes 10075, 10073 becomes 10072 and 10030 becomes 10071.
                // OrderTypeMapper keys these as Tr. Stop loss, Stop-loss and Take-profit; other
                // types are kept.
                if (!message.IsActive)//: To properly show real Trailing Stop order type
                {
                    Position2 bracketedOrder = dataCache.OpenOrdersCache.FindPositionById(message.Comment);

                    if ((message.Replaceable || bracketedOrder != null && bracketedOrder.IsMultiContract))
                    {
                        if (message.OrderType == 10034)
                            OH.FOrderType = 10075;
                        else if (message.OrderType == 10073)
                            OH.FOrderType = 10072;
                        else if (message.OrderType == 10030)
                            OH.FOrderType = 10071;
                    }
                }

                OH.Price = message.Price;
                OH.FQuantity = message.Quantity;
                OH.RouteId = message.RouteId;
                OH.FRemoteId = message.Exchange;
                OH.StopLimit = message.LastPrice;
                OH.FTime = message.ExpireTime;
                OH.FUTCDateTime = message.ExpireTime;
                OH.FTimeInForce = message.TimeInForce;
                OH.FTraderId = message.Token;


                // Zero ticks is the default DateTime, so CreatedTime replaces the ExpireTime
                // values in Date, Time and UTCDateTime only when the message carries a creation
                // time.
                if (message.CreatedTime.Ticks != 0)
                {
                    OH.FDate = message.CreatedTime;
                    OH.FTime = message.CreatedTime;
                    OH.FUTCDateTime = message.CreatedTime;
                }

                // The following values go through the public setters; the expiry parts come from
                // LastUpdateTime, and strike, put/call, disclosed and remaining quantities come
                // from Value, Side, AverageFilledPrice and StopLimit.
                OH.ExpireAt = message.UtcDateTime;
                OH.StrikePrice = message.Value;
                OH.ExpYear = message.LastUpdateTime.Year;
                OH.ExpMonth = message.LastUpdateTime.Month;
                OH.ExpDay = message.LastUpdateTime.Day;
                OH.PutCall = message.Side;
                OH.DisclosedQty = message.AverageFilledPrice;
                OH.FilledQuantity = message.SharesFilled;
                OH.RemainingQuantity = message.StopLimit;

                OH.ProductType = message.Product;
                OH.ExternalId = message.OcoGroupId;
            }
            catch (Exception er)
            {
                // The failure is reported and the partly filled record is still returned, with
                // every field set before the exception kept.
                Utils.ShowException(er);
            }
            return OH;
        }

        public override string ToString()
        {
            if (Instrument == null)
            {
                return base.ToString();
            }
            // A null event adds nothing after the space.
            return Instrument.DisplayName + @" " + FEvent;
        }

        public override string Id => id;

        public Account Account
        {
            get => FAccount;
            set
            {
                FAccount = value;
                // Null clears AccountStr; otherwise the account's ToString text is kept so that it
                // survives serialization.
                AccountStr = value != null ? FAccount.ToString() : null;
            }
        }

        public IInstrument Instrument
        {
            get => FInstrument;
            set
            {
                FInstrument = value;
                // Assigning null leaves the previous InstrumentStr and TradableId in place.
                if (value != null)
                {
                    InstrumentStr = value.DisplayName;
                    TradableId = value.InstrumentDescription.TradableId;
                }
            }
        }

        public void RestoreObject()
        {
        }

        public int BuySell
        {
            get => FBuySell;
            set => FBuySell = value;
        }

        public DateTime Date
        {
            get => FDate;
            set => FDate = value;
        }

        public OrderExecutionType? Event
        {
            get => FEvent;
            set => FEvent = value;
        }

        public string Message
        {
            get => FMessage;
            set => FMessage = value;
        }

        public string OrderNumber
        {
            get => FOrderNumber;
            set => FOrderNumber = value;
        }

        public int OrderType
        {
            get => FOrderType;
            set => FOrderType = value;
        }

        public double Quantity
        {
            get => FQuantity;
            set => FQuantity = value;
        }

        public double DisclosedQty
        {
            get => FDisclosedQty;
            set => FDisclosedQty = value;
        }

        public string Route
        {
            get => FRoute;
            set => FRoute = value;
        }

        public string RemoteId
        {
            get => FRemoteId;
            set => FRemoteId = value;
        }

        public DateTime Time
        {
            get => FTime;
            set => FTime = value;
        }

        public DateTime UTCDateTime // For sorting and some older calculation. Uses UTC
        {
            get => FUTCDateTime;
            set => FUTCDateTime = value;
        }

        public int TimeInForce
        {
            get => FTimeInForce;
            set => FTimeInForce = value;
        }
        public DateTime ExpireAt { get; internal set; }

        public string TraderId
        {
            get => this.FTraderId;
            set => this.FTraderId = value;
        }

        public string BoundToOrderId
        {
            get => boundToOrderId;
            set => boundToOrderId = value;
        }

        public int ExpYear
        {
            get
            {
                // The instrument's year wins only when it is above 2000; otherwise the stored year
                // is returned. Month and day below prefer the instrument's value when it is above
                // 0.
                if (this.Instrument != null && this.Instrument.ExpDateReal.Year > 2000)
                {
                    return this.Instrument.ExpDateReal.Year;
                }
                return FExpYear;
            }
            set => FExpYear = value;
        }

        public int ExpMonth
        {
            get
            {
                if (this.Instrument != null && this.Instrument.ExpDateReal.Month > 0)
                {
                    return this.Instrument.ExpDateReal.Month;
                }
                return FExpMonth;
            }
            set => FExpMonth = value;
        }

        public int ExpDay
        {
            get
            {
                if (this.Instrument != null && this.Instrument.ExpDateReal.Day > 0)
                {
                    return this.Instrument.ExpDateReal.Day;
                }
                return FExpDay;
            }
            set => FExpDay = value;
        }

        public double StrikePrice
        {
            get
            {
                // The instrument's strike is used only when it is positive; otherwise the stored
                // strike is returned.
                if (this.Instrument != null)
                {
                    if (this.Instrument != null && this.Instrument.StrikePrice > 0)
                    {
                        return this.Instrument.StrikePrice;
                    }
                }
                return FStrikePrice;
            }
            set => FStrikePrice = value;
        }

        public int PutCall
        {
            get
            {
                // An instrument value of -1 or less falls back to the stored put/call value.
                if (this.Instrument != null && this.Instrument != null && this.Instrument.PutCall > -1)
                {
                    return this.Instrument.PutCall;
                }
                return FPutCall;
            }
            set => FPutCall = value;
        }

        public string ExternalId
        {
            get => FExternalId;
            set => FExternalId = value;
        }

        /// <summary>
        /// The order's leverage as the order book report gives it; null when the report has none.
        /// </summary>
        public short? Leverage { get; set; }

        public double FilledQuantity
        {
            get => FFilledQuantity;
            set => FFilledQuantity = value;
        }

        public double RemainingQuantity
        {
            get => FRemainingQuantity;
            set => FRemainingQuantity = value;
        }

        public bool Compare(object obj)
        {
            OrderHistory oh = obj as OrderHistory;
            if (oh == null) return false;

            // Account, instrument and side must match. Events are compared by the translation of
            // "AdditionalProperty.<event>", so two events whose keys translate alike count as
            // equal.
            if ((oh.FAccount == FAccount) && (oh.FInstrument == FInstrument) && (oh.BuySell == BuySell) && (Localization2.
                    Translate($"{"AdditionalProperty"}.{oh.FEvent}") == Localization2.Translate($"{"AdditionalProperty"}.{Event}")))
            {
                // Time is compared to the second, ignoring milliseconds. Expiry, strike and
                // put/call use the raw backing fields, not the instrument-based getters; expiry
                // parts treat 0 and 1 as equal and put/call treats 0 and -1 as equal. Price and
                // StopLimit use ==, and NaN == NaN is false, so a record whose price is still NaN
                // matches no record, not even itself. Date, UTCDateTime, id, RouteId, ExternalId,
                // ExpireAt, Leverage, ProductType, BoundToOrderId and Description are not
                // compared.
                if ((oh.FTime.Date == Time.Date) && (oh.FTime.Hour == Time.Hour) && (oh.FTime.Minute == Time.Minute) &&
                    (oh.FTime.Second == Time.Second)
                    && (oh.FMessage == Message) && (oh.FOrderNumber == OrderNumber)
                    && (oh.FOrderType == OrderType) && (oh.Price == Price) && (oh.FQuantity == Quantity)
                    && (oh.FRoute == Route) && (oh.FRemoteId == RemoteId) && (oh.StopLimit == StopLimit)
                    && (oh.FTimeInForce == TimeInForce) && (oh.FTraderId == TraderId)
                    && (oh.FExpYear == FExpYear || (oh.FExpYear == 1 && FExpYear == 0) || (oh.FExpYear == 0 && FExpYear == 1)) && (oh.FExpMonth == FExpMonth || (oh.FExpMonth == 1 && FExpMonth == 0) || (oh.FExpMonth == 0 && FExpMonth == 1)) && (oh.FExpDay == FExpDay || (oh.FExpDay == 1 && FExpDay == 0) || (oh.FExpDay == 0 && FExpDay == 1))
                    && (oh.FStrikePrice == FStrikePrice)
                    && (oh.FPutCall == FPutCall || (oh.FPutCall == -1 && FPutCall == 0) || (oh.FPutCall == 0 && FPutCall == -1))
                    && (oh.DisclosedQty == DisclosedQty) && (oh.FilledQuantity == FilledQuantity)
                    && (oh.RemainingQuantity == RemainingQuantity)
                    && (oh.InstrumentType == InstrumentType) && (oh.Bought == Bought) && (oh.Sold == Sold) &&
                    (oh.Exchange == Exchange))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// FromMessage fills this from the message's Product; Compare ignores it.
        /// </summary>
        public ProductType ProductType;
    }
}
