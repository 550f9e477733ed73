/*
 * Holds three order-related messages: a full order record under the order-history code, a status
 * change for one order id, and an overnight margin notice. Each class sets its code in its
 * constructor and otherwise only stores values, mixing public fields with wrapped private fields.
 * Starting values stand in for data not yet filled: empty strings for account, remote id and
 * exchange, NaN for prices, "-1" for the position id, and -1 for the margin figures.
 */
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.message;
using System;
using LorbeVik.Cache.Orders;

namespace App.Alerts
{
    public class OrderDetailsMessage2 : Message {
        /// <summary>
        /// Starts empty rather than null, so Account, RemoteId and Exchange read "" before they are
        /// set.
        /// </summary>
        private string account = "";
        private int buySell;
        private string orderNumber;
        private DateTime utcDateTime;
        private string remoteId = "";
        private int orderType;
        private string comment;
        private bool replaceable;
        /// <summary>
        /// NaN is the starting price. Any comparison with NaN is false, so test it with
        /// double.IsNaN, not with == double.NaN.
        /// </summary>
        private double price = double.NaN;
        private double quantity;
        private string exchange = "";

        /// <summary>
        /// RouteId, Symbol, Side, Value, Status and Product are bare public fields with no property
        /// wrapper, unlike most members here.
        /// </summary>
        public int RouteId;

        private double lastPrice = double.NaN;

        public string Symbol;
        private DateTime expireTime;
        private int timeInForce;
        private DateTime lastUpdateTime;

        /// <summary>
        /// Side is stored apart from BuySell; nothing in this class keeps the two in step.
        /// </summary>
        public int Side;
        public double Value;
        public OrderStatus Status;
        private DateTime createdTime;
        private bool isActive;
        /// <summary>
        /// The string "-1" is the starting position id, so a check for null or empty does not
        /// detect an unset id.
        /// </summary>
        private string positionId = "-1";
        private string token;
        private double averageFilledPrice;
        private double sharesFilled;
        private double stopLimit;
        /// <summary>
        /// Nullable, so an unset execution type stays null instead of taking the enum's zero value.
        /// </summary>
        private OrderExecutionType? executionType;

        public ProductType Product;

        private string ocoGroupId;

        public OrderDetailsMessage2() {
            // CODE_ORDER_HISTORY is 106.
            Code = CODE_ORDER_HISTORY;
        }

        public string Account {
            get { return account; }
            set { account = value; }
        }

        public int BuySell {
            get { return buySell; }
            set { buySell = value; }
        }

        public string OrderNumber {
            get { return orderNumber; }
            set { orderNumber = value; }
        }

        public DateTime UtcDateTime {
            get { return utcDateTime; }
            set { utcDateTime = value; }
        }

        public string RemoteId {
            get { return remoteId; }
            set { remoteId = value; }
        }

        public int OrderType {
            get { return orderType; }
            set { orderType = value; }
        }

        public string Comment {
            get { return comment; }
            set { comment = value; }
        }

        public bool Replaceable {
            get { return replaceable; }
            set { replaceable = value; }
        }

        public double Price {
            get { return price; }
            set { price = value; }
        }

        public double Quantity {
            get { return quantity; }
            set { quantity = value; }
        }

        public string Exchange {
            get { return exchange; }
            set { exchange = value; }
        }

        public double LastPrice {
            get { return lastPrice; }
            set { lastPrice = value; }
        }

        public DateTime ExpireTime {
            get { return expireTime; }
            set { expireTime = value; }
        }

        public int TimeInForce {
            get { return timeInForce; }
            set { timeInForce = value; }
        }

        public DateTime LastUpdateTime {
            get { return lastUpdateTime; }
            set { lastUpdateTime = value; }
        }

        public DateTime CreatedTime {
            get { return createdTime; }
            set { createdTime = value; }
        }

        public bool IsActive {
            get { return isActive; }
            set { isActive = value; }
        }

        public string PositionId {
            get { return positionId; }
            set { positionId = value; }
        }

        public string Token {
            get { return token; }
            set { token = value; }
        }

        public double AverageFilledPrice {
            get { return averageFilledPrice; }
            set { averageFilledPrice = value; }
        }

        public double SharesFilled {
            get { return sharesFilled; }
            set { sharesFilled = value; }
        }

        public double StopLimit {
            get { return stopLimit; }
            set { stopLimit = value; }
        }

        public OrderExecutionType? ExecutionType {
            get { return executionType; }
            set { executionType = value; }
        }

        public string OcoGroupId {
            get { return ocoGroupId; }
            set { ocoGroupId = value; }
        }
    }

    /// <summary>
    /// Reports a new status for one order id under the status-changed code. OrderId is virtual, so
    /// a subclass can change how the id is read or stored.
    /// </summary>
    public class OrderStatusMessage : Message {
        private OrderStatus status;
        private string orderId = "";

        public OrderStatusMessage() {
            Code = CODE_ORDER_STATUS_CHANGED_MESSAGE;
        }

        public virtual string OrderId {
            get { return orderId; }
            set { orderId = value; }
        }

        public OrderStatus Status {
            get { return status; }
            set { status = value; }
        }
    }

    /// <summary>
    /// The margin figures and AccountId start at -1 rather than 0, so an unfilled figure reads -1
    /// and stays distinct from a real zero; Date starts at DateTime.MinValue.
    /// </summary>
    public class OvernightMarginMessage : Message {
        public DateTime Date;
        public int Days = -1;
        public double CurrentMargin = -1;
        public double MarginRequirement = -1;
        /// <summary>The account the notice is about.</summary>
        public long AccountId = -1;

        public OvernightMarginMessage() {
            Code = CODE_OVERNIGHT_MARGIN_NOTIFICATION;
        }
    }
}
