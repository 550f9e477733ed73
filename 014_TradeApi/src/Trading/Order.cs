using System;
using Runtime.Script;
using INSTRUMENT = TradeApi.Instruments;

namespace TradeApi.Trading
{
    using ORDER = OrderTypes.ProtectiveOrder;
    using OrderStatus = LorbeVik.Cache.Orders.OrderStatus;
    using ProductType = com.TalnoNor.Trading.cache.ProductType;
    using TpSlTypeEnum = App.Alerts.OffsetType;

    /// <summary>
    /// Order class to create order and get order details.
    /// </summary>
    public sealed partial class Order : IDisposable
    {
        /// <summary>
        /// The script supplies the caches that Name and BoundTo read. It is cleared on dispose,
        /// after which Name yields an empty string through its null-conditional chain.
        /// </summary>
        private CSharpScript _script;
        private INSTRUMENT.Instrument instrument;
        private Order parentOrder;

        /// <summary>
        /// Gets the account used for this order
        /// </summary>
        public Account Account { get; private set; }

        /// <summary>
        /// Name of the order
        /// </summary>
        public string Name => _script?.ScriptCache?.DataFeed?.GetMagicNumber(ID) ?? string.Empty;

        /// <summary>
        /// Gets the Order quantity
        /// </summary>
        public double Quantity => order.Amount;

        /// <summary>
        /// Gets the date time of when the order was last updated, in utc
        /// </summary>
        public DateTime LastUpdateTimeUtc => order.LastUpdateTime;

        /// <summary>
        /// An optional comment for this order
        /// </summary>
        public string Comment => order.Comment;

        /// <summary>
        /// Gets the date time at which this order expires
        /// </summary>
        public DateTime ExpirationTimeUtc => order.ExpireTime;

        /// <summary>
        /// Gets the filled quantity of the order.
        /// </summary>
        public double FilledQuantity => order.FilledQuantity;

        /// <summary>
        /// Gets the average price at which the Order is filled
        /// </summary>
        public double AverageFilledPrice => order.AverageFilledPrice;

        /// <summary>
        /// Gets the order id.
        /// </summary>
        public string ID => order.PositionId;

        /// <summary>
        /// Gets the Instrument for this order
        /// </summary>
        public Instruments.Instrument Instrument
        {
            get
            {
                // The instrument is created on first read and reused afterwards. Dispose clears
                // it.
                if (instrument == null)
                    instrument = Instruments.Instrument.InstrumentFactory(order.Instrument);
                return instrument;
            }
        }

        /// <summary>
        /// Gets if the order is still alive
        /// </summary>
        public bool IsActive => order.IsActive;

        /// <summary>
        /// Current Order Status
        /// </summary>
        public OrderStatus Status => order.Status;

        /// <summary>
        /// Gets if the order is an auto trade order
        /// </summary>
        public bool IsAutoTrade => order.IsAutoTrade;

        /// <summary>
        /// Gets whether this is StopLoss order
        /// </summary>
        public bool IsStopLossOrder => order.IsSLOrder;

        /// <summary>
        /// Gets whether this is TakeProfit order
        /// </summary>
        public bool IsTakeProfitOrder => order.IsTPOrder;

        /// <summary>
        /// Gets the Bounded to order Id
        /// </summary>
        public Order BoundTo
        {
            get
            {
                // An empty id and "-1" both mean the order is bound to nothing.
                if (string.IsNullOrEmpty(order.GetBindToId()) || order.GetBindToId() == "-1")
                    return null;
                else if (parentOrder?.ID == order.GetBindToId())
                    return parentOrder;
                else
                {
                    var boundToOrder = _script.ScriptCache.DataCache.OpenOrdersCache.GetOrderById(order.GetBindToId());
                    // A miss in the store stores null, so the next read searches again.
                    return parentOrder = (boundToOrder != null) ? new Order(boundToOrder, _script) : null;
                }
            }
        }

        /// <summary>
        /// Gets the Bounded to order Id
        /// </summary>
        public string BoundToId
        {
            get
            {
                // "-1" is reported as an empty string, and any other value is returned as it
                // stands.
                if (order.GetBindToId() != "-1")
                    return order.GetBindToId();

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the sltp price type
        /// </summary>
        public SLTPPriceType SLTPPriceType
        {
            get
            {
                // Take-profit wins: stop-loss is looked at only when the take-profit level is NaN.
                // Any level type other than Absolute reports Ticks. For example, a NaN
                // take-profit and a stop-loss of 10 with type Absolute give Absolute.
                if (!double.IsNaN(order.TakeProfitPrice))
                    return order.TpPriceType != TpSlTypeEnum.Absolute ? SLTPPriceType.Ticks : SLTPPriceType.Absolute;
                else if (!double.IsNaN(order.StopLossPrice))
                    return order.SlPriceType != TpSlTypeEnum.Absolute ? SLTPPriceType.Ticks : SLTPPriceType.Absolute;
                else
                    return SLTPPriceType.Absolute;
            }
        }

        /// <summary>
        /// Gets the placed order price
        /// </summary>
        public double Price => order.Price;

        /// <summary>
        /// Gets the stop price for placed order
        /// </summary>
        public double StopPrice => order.StopLimit;

        /// <summary>
        /// Gets the order side
        /// </summary>
        public OrderSide Side => (OrderSide)order.Operation;

        /// <summary>
        /// Returns the attached StopLoss price for this order
        /// </summary>
        public double? StopLossPrice
        {
            get
            {
                // NaN means no stop-loss is attached. A trailing stop is reported by
                // TralingStopPrice instead, so at most one of the two is non-null.
                if (!double.IsNaN(order.StopLossPrice) && order.SlPriceType != TpSlTypeEnum.TrailingStop)
                    return order.StopLossPrice;
                return null;
            }
        }

        /// <summary>
        /// Returns the attached StopLoss limit price for this order
        /// </summary>
        public double? StopLossLimitPrice => order.StopLossLimitPrice;

        /// <summary>
        /// Returns the attached TakeProfit price for this order
        /// </summary>
        public double? TakeProfitPrice
        {
            get
            {
                if (!double.IsNaN(order.TakeProfitPrice))
                    return order.TakeProfitPrice;
                return null;
            }
        }

        /// <summary>
        /// Returns the attached tralingStop price for this order
        /// </summary>
        public double? TralingStopPrice
        {
            get
            {
                if (!double.IsNaN(order.StopLossPrice) && order.SlPriceType == TpSlTypeEnum.TrailingStop)
                    return order.StopLossPrice;
                return null;
            }
        }

        /// <summary>
        /// Trailing stop offset - OCO (level) type orders only
        /// </summary>
        public double? TrailingStopOffset
        {
            get
            {
                // When set, this returns the same CurrentStandardSL value that TralingStopPrice
                // returns for a trailing stop.
                if(double.IsNaN(order.StopLossPrice))
                return null;

                if (order.SlPriceType == TpSlTypeEnum.TrailingStop)
                    return order.StopLossPrice;

                return null;
            }
        }

        /// <summary>
        /// Gets the order placed UTC time.
        /// </summary>
        public DateTime PlacedTimeUtc => order.LastUpdateTime;

        /// <summary>
        /// Gets the time in force of the order.
        /// </summary>
        public TimeInForce TIF => (TimeInForce)order.TimeInForce;

        /// <summary>
        /// Gets the Order type of placed order.
        /// </summary>
        public OrderType Type => (OrderType)order.OrderType;

        /// <summary>
        /// Gets the Order's Product Type
        /// </summary>
        public ProductType ProductType => order.ProductCategory;

        /// <summary>
        /// The Account wrapper is built once per Order wrapper. It compares equal to other wrappers
        /// over the same terminal account.
        /// </summary>
        internal Order(ORDER order, CSharpScript script)
        {
            this.order = order;
            _script = script;
            this.Account = new Account(order.Account);
        }

        internal ORDER InternalOrder { get => order; }


        /// <summary>
        /// Overloaded GetHashCode function of Order.
        /// </summary>
        /// <returns>Returns the hash code of the Order.</returns>
        public override int GetHashCode()
        {
            // The hash comes from the wrapped terminal order, matching ==. A null wrapped order
            // hashes to 0.
            return order?.GetHashCode() ?? 0;
        }

        /// <summary>
        ///  Overloaded Equals function to validate order.
        /// </summary>
        /// <param name="obj">Object to compare</param>
        /// <returns>Returns true or false accordingly</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is Order orderObj))
                return false;

            // This delegates to operator ==, so two wrappers are equal only when they wrap the
            // same terminal order.
            return orderObj == this;
        }

        /// <summary>
        /// Returns whether first object is equal to second
        /// </summary>
        /// <param name="ord1"></param>
        /// <param name="ord2"></param>
        /// <returns></returns>
        public static bool operator ==(Order ord1, Order ord2)
        {
            // The casts to object force a reference comparison of the wrapped orders and keep this
            // operator from recursing. Both null is equal, and exactly one null is not.
            if (ord1 is object && ord2 is object)
                return (object)ord1.order == (object)ord2.order;
            else if (ord1 is null && ord2 is null)
                return true;

            return false;
        }

        /// <summary>
        /// Overloaded not equals operator for comparing order objects
        /// </summary>
        /// <param name="ord1"></param>
        /// <param name="ord2"></param>
        /// <returns></returns>
        public static bool operator !=(Order ord1, Order ord2) => !(ord1 == ord2);


        /// <summary>
        /// Destructor
        /// </summary>
        ~Order() => ((IDisposable)this).Dispose();

        /// <summary>
        /// This is reached through an IDisposable cast or from the finalizer. It drops the script
        /// and Account references and clears the cached instrument and parent order, which
        /// Instrument and BoundTo handed to the caller and stay the caller's.
        /// </summary>
        void IDisposable.Dispose()
        {
            _script = null;
            instrument = null;
            this.Account = null;
            parentOrder = null;
        }
    }
}
