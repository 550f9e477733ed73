/*
 * Carries one open order under the open-order code set in the constructor: its stop-loss and
 * take-profit settings, fill progress, ids linking it to other orders, and where it came from.
 * Most members are public fields, and the rest are properties that only store a value. Starting
 * values stand in for unset data: NaN for the stop-loss and take-profit prices, "-1" for token,
 * position id and bound order id, and null for the nullable fields.
 */
using App.Alerts;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using System;
using LorbeVik.Cache.Orders;

namespace com.TalnoNor.Trading.message {
    [Serializable]
    public class OpenOrderMessage : Message {
        public OffsetType StopLossPriceType;
        public OffsetType TakeProfitPriceType;
        private double stopLossLimit;
        private double takeProfitLimit;
        /// <summary>
        /// A nullable bool keeps null distinct from false; IsActivated works the same way.
        /// </summary>
        public bool? OrderWasManual;

        public OpenOrderMessage() {
            Code = CODE_OPENORDER;
        }

        public string Account;
        public int BuySell;
        public string OrderNumber;

        public int OrderType;
        public double Price;
        public double? LastPrice;
        /// <summary>
        /// AverageFilledPrice and EverageFilledPrice are separate fields, and setting one leaves
        /// the other unchanged.
        /// </summary>
        public double AverageFilledPrice;

        public double Quantity;
        public double? LastAmount;

        public string RemoteID;

        public bool Replaceable;
        public bool AutoTradeOrder;

        public int RouteID;

        public double SharesFilled;
        public double EverageFilledPrice;

        /// <summary>
        /// These prices start as NaN. NaN never equals anything, itself included, so check them
        /// with double.IsNaN.
        /// </summary>
        public double StopLossPriceValue = double.NaN;
        public double StopLossLimitPriceValue = double.NaN;
        public double TakeProfitPriceValue = double.NaN;

        public double StopLimit;

        public string TradableId;

        public DateTime UTCDateTime;

        /// <summary>
        /// Token, PositionId and BoundToOrderId start as "-1", not null, so a check for null or
        /// empty does not detect an unset value.
        /// </summary>
        public string Token = "-1";

        public int TimeInForce;

        public OrderExecutionType? ExecutionType;
        public OrderStatus? OrderStatus;

        public double DisClosedQuantity;

        private string comment;

        public string PositionId = "-1";

        public DateTime ExpireTime;
        private string boundToOrderId = "-1";

        public ProductType ProductType;

        /// <summary>
        /// An auto-property with no initial value, so it reads null until set.
        /// </summary>
        public string ExecutionVenue {
            get;
            set;
        }

        public double StopLossLimit {
            get { return stopLossLimit; }
            set { stopLossLimit = value; }
        }

        public double TakeProfitLimit {
            get { return takeProfitLimit; }
            set { takeProfitLimit = value; }
        }

        public string BoundToOrderId {
            get { return boundToOrderId; }
            set { boundToOrderId = value; }
        }

        /// <summary>
        /// These trigger prices stay null until set, distinct from the type's default value.
        /// </summary>
        public TriggerPrice? SLTPTriggerPrice;
        public TriggerPrice? SLTriggerPrice;
        public TriggerPrice? TPTriggerPrice;
        public string OCOGroupID;

        /// <summary>
        /// active, IsOpen and realactive are three independent flags; setting one does not change
        /// the others.
        /// </summary>
        private bool active;
        public bool IsOpen;
        private bool realactive;

        /// <summary>
        /// OrderGroupId starts at 0 and SLTPAllowed at true until a sender sets them.
        /// </summary>
        public long OrderGroupId = 0;

        public bool SLTPAllowed = true;
        private string FMasterID;
        private string FOrderCreatedByUser;
        public string Comment {
            get { return comment; }
            set { comment = value; }
        }
        private DateTime FLastUpdateTime;

        /// <summary>
        /// This field holds flag which says that SLTP modifiaction is active when it applied to algo or to TradeStation
        /// </summary>
        public bool Active {
            get {
                return active;
            }
            set {
                active = value;
            }
        }
        /// <summary>
        /// This field holds flag which says that SLTP modifiaction is active when it applied to algo or to TradeStation
        /// </summary>
        public bool RealActive {
            get {
                return realactive;
            }
            set {
                realactive = value;
            }
        }

        public string MasterID {
            get {
                return FMasterID;
            }
            set {
                FMasterID = value;
            }
        }
        public string OrderCreatedByUser {
            get {
                return FOrderCreatedByUser;
            }
            set {
                FOrderCreatedByUser = value;
            }
        }
        public DateTime LastUpdateTime {
            get {
                return FLastUpdateTime;
            }
            set {
                FLastUpdateTime = value;
            }
        }
        private double trStopOffset;

        public double TrStopOffset {
            get {
                return trStopOffset;
            }
            set {
                trStopOffset = value;
            }
        }

        public string Exchange;
        public double InitMargin;
        public long Roundtrip;

        private string externalId;
        /// <summary>
        /// Nullable int, so an absent external status stays null rather than reading as 0.
        /// </summary>
        private int? externalStatus;

        public string ExternalId {
            get {
                return externalId;
            }
            set {
                externalId = value;
            }
        }

        public int? ExternalStatus {
            get {
                return externalStatus;
            }
            set {
                externalStatus = value;
            }
        }

        public long TradingSignalId { get; set; }

        public bool? IsActivated;

        /// <summary>
        /// Stored through ClientPanelId; it starts at the PlacedFrom default value.
        /// </summary>
        private Charting.ActiveTradeManager.PlacedFrom FClientPanelId;
        public Charting.ActiveTradeManager.PlacedFrom ClientPanelId {
            get { return FClientPanelId; } set { FClientPanelId = value; }
        }
    }

}
