/*
 * Holds a request message as a flat set of order, account, paging and risk values, almost all
 * nullable so that "not sent" stays distinct from zero or false. Nearly every property is a plain
 * get/set over a private field, and a few fields start with set defaults instead of null. The
 * constructor stamps the message code and creates empty position and execution lists.
 * ClientReference falls back to OrderId when its own value is empty. CopyMessageTo runs the base
 * copy and then moves a chosen set of fields into another instance of this type, and ToString
 * builds a short identifier from the reference and order id.
 */
namespace App.Alerts
{
    using System.Collections.Generic;
    using com.TalnoNor.Trading.cache;
    using OrderTypes;
    using com.TalnoNor.Trading.message;

    public class TradingRequestMessage : Message
    {
        /// <summary>
        /// Backing fields for the properties below; each property reads and writes its field
        /// directly, so a maintainer changing a default must do it here, on the field initializer.
        /// </summary>
        private string orderId;
        private string accountNumber;
        private string clientCode;
        private string currency;
        private string exchange;
        private string instrument;
        private string portfolio;
        private string comment;
        private int? quantity;
        private int? displayQuantity;
        private long? timestamp;
        private long? sequenceNumber;
        private long? expiryTime;
        private long? receivedTime;
        private long? executionId;
        private int? priority;
        private int? depth;
        /// <summary>
        /// Starts at -1 rather than null, so MaxRetries.HasValue is true on a fresh message; code
        /// that tests HasValue to detect "set by the sender" will see this default as set.
        /// </summary>
        private int? maxRetries = -1;
        private AccountVisibility details;
        /// <summary>
        /// Defaults to 5 instead of null, so a new message always reports a Timeout value until a
        /// caller assigns null explicitly.
        /// </summary>
        private int? timeout = 5;
        /// <summary>
        /// PageSize and PageIndex both start at -1 rather than null, so on a fresh message they
        /// read as -1 and HasValue is true.
        /// </summary>
        private int? pageSize = -1;
        private int? pageIndex = -1;
        private int? rowCount;
        private int? offset;
        private int? limit;
        private double? price;
        /// <summary>
        /// IsEnabled and IsConfirmed start as false, not null, while IsSettled and IsCancelled
        /// below start as null; only the latter two can report "unknown" on a new instance.
        /// </summary>
        private bool? isEnabled = false;
        private bool? isConfirmed = false;
        private bool? isSettled;
        private bool? isCancelled;
        private double? stopPrice;
        private double? limitPrice;
        private double? averagePrice;
        private double? commission;
        private double? margin;
        private double? balance;
        private double? equity;
        private double? profit;
        private double? volume;
        /// <summary>
        /// Multiplier defaults to 1 while Scale stays null, so arithmetic that uses Multiplier
        /// works on a fresh message without a null check, but Scale needs one.
        /// </summary>
        private byte? multiplier = (byte)1;
        private byte? scale;
        private RiskStatusReason? side;
        private long? deadline;
        private List<string> tags;
        private AccountType? accountKind;
        /// <summary>
        /// Left null here; the constructor fills Positions and Executions with empty lists, so they
        /// are non-null until a caller assigns null through the setter.
        /// </summary>
        private List<AlertSettings2> positions;
        private List<AlertLevel> executions;
        private AlertRule contact;
        private string clientReference;
        private Dictionary<string, string> attributes;
        /// <summary>
        /// Metadata starts as an empty dictionary, whereas Attributes above starts as null; callers
        /// can add to Metadata at once but must create Attributes first.
        /// </summary>
        private Dictionary<string, string> metadata = new Dictionary<string, string>();
        private double? tolerance;
        private double? slippage;
        private double? threshold;
        private int? retryCount;
        private double? weight;
        private double? rate;
        private bool? isUrgent;
        private bool? isHidden;
        private int? rank;

        public string OrderId
        {
            get => this.orderId;
            set => this.orderId = value;
        }

        public string AccountNumber
        {
            get => this.accountNumber;
            set => this.accountNumber = value;
        }

        public string ClientCode
        {
            get => this.clientCode;
            set => this.clientCode = value;
        }

        public string Currency
        {
            get => this.currency;
            set => this.currency = value;
        }

        public string Exchange
        {
            get => this.exchange;
            set => this.exchange = value;
        }

        public string Instrument
        {
            get => this.instrument;
            set => this.instrument = value;
        }

        public string Portfolio
        {
            get => this.portfolio;
            set => this.portfolio = value;
        }

        public string Comment
        {
            get => this.comment;
            set => this.comment = value;
        }

        public int? Quantity
        {
            get => this.quantity;
            set => this.quantity = value;
        }

        public int? DisplayQuantity
        {
            get => this.displayQuantity;
            set => this.displayQuantity = value;
        }

        public long? Timestamp
        {
            get => this.timestamp;
            set => this.timestamp = value;
        }

        public long? SequenceNumber
        {
            get => this.sequenceNumber;
            set => this.sequenceNumber = value;
        }

        public long? ExpiryTime
        {
            get => this.expiryTime;
            set => this.expiryTime = value;
        }

        public long? ReceivedTime
        {
            get => this.receivedTime;
            set => this.receivedTime = value;
        }

        public long? ExecutionId
        {
            get => this.executionId;
            set => this.executionId = value;
        }

        public int? Priority
        {
            get => this.priority;
            set => this.priority = value;
        }

        public int? Depth
        {
            get => this.depth;
            set => this.depth = value;
        }

        public int? MaxRetries
        {
            get => this.maxRetries;
            set => this.maxRetries = value;
        }

        public AccountVisibility Details
        {
            get => this.details;
            set => this.details = value;
        }

        public int? Timeout
        {
            get => this.timeout;
            set => this.timeout = value;
        }

        public int? PageSize
        {
            get => this.pageSize;
            set => this.pageSize = value;
        }

        public int? PageIndex
        {
            get => this.pageIndex;
            set => this.pageIndex = value;
        }

        public int? RowCount
        {
            get => this.rowCount;
            set => this.rowCount = value;
        }

        public int? Offset
        {
            get => this.offset;
            set => this.offset = value;
        }

        public int? Limit
        {
            get => this.limit;
            set => this.limit = value;
        }

        public double? Price
        {
            get => this.price;
            set => this.price = value;
        }

        public bool? IsEnabled
        {
            get => this.isEnabled;
            set => this.isEnabled = value;
        }

        public bool? IsConfirmed
        {
            get => this.isConfirmed;
            set => this.isConfirmed = value;
        }

        public bool? IsSettled
        {
            get => this.isSettled;
            set => this.isSettled = value;
        }

        public bool? IsCancelled
        {
            get => this.isCancelled;
            set => this.isCancelled = value;
        }

        public double? StopPrice
        {
            get => this.stopPrice;
            set => this.stopPrice = value;
        }

        public double? LimitPrice
        {
            get => this.limitPrice;
            set => this.limitPrice = value;
        }

        public double? AveragePrice
        {
            get => this.averagePrice;
            set => this.averagePrice = value;
        }

        public double? Commission
        {
            get => this.commission;
            set => this.commission = value;
        }

        public double? Margin
        {
            get => this.margin;
            set => this.margin = value;
        }

        public double? Balance
        {
            get => this.balance;
            set => this.balance = value;
        }

        public double? Equity
        {
            get => this.equity;
            set => this.equity = value;
        }

        public double? Profit
        {
            get => this.profit;
            set => this.profit = value;
        }

        public double? Volume
        {
            get => this.volume;
            set => this.volume = value;
        }

        public byte? Multiplier
        {
            get => this.multiplier;
            set => this.multiplier = value;
        }

        public byte? Scale
        {
            get => this.scale;
            set => this.scale = value;
        }

        public RiskStatusReason? Side
        {
            get => this.side;
            set => this.side = value;
        }

        public long? Deadline
        {
            get => this.deadline;
            set => this.deadline = value;
        }

        /// <summary>
        /// Returns the stored list itself, so callers that add to it change this message's tags; it
        /// is null until assigned.
        /// </summary>
        public List<string> Tags
        {
            get => this.tags;
            set => this.tags = value;
        }

        public AccountType? AccountKind
        {
            get => this.accountKind;
            set => this.accountKind = value;
        }

        public List<AlertSettings2> Positions
        {
            get => this.positions;
            set => this.positions = value;
        }

        public List<AlertLevel> Executions
        {
            get => this.executions;
            set => this.executions = value;
        }

        public AlertRule Contact
        {
            get => this.contact;
            set => this.contact = value;
        }

        /// <summary>
        /// Reads as the stored reference when that is non-empty, otherwise as OrderId; for example
        /// with the reference set to "" and OrderId "A1" the getter returns "A1", and if both are
        /// unset it returns null.
        /// </summary>
        public string ClientReference
        {
            get
            {
                if (!string.IsNullOrEmpty(this.clientReference))
                    return this.clientReference;
                return this.OrderId;
            }
            // Stores the value as given, so setting null or "" makes the getter fall back to
            // OrderId again instead of keeping the empty value.
            set => this.clientReference = value;
        }

        /// <summary>
        /// Null until assigned; readers must check for null before looking up keys.
        /// </summary>
        public Dictionary<string, string> Attributes
        {
            get => this.attributes;
            set => this.attributes = value;
        }

        /// <summary>
        /// The setter can replace the initial empty dictionary with null, after which reads of
        /// Metadata must handle null.
        /// </summary>
        public Dictionary<string, string> Metadata
        {
            get => this.metadata;
            set => this.metadata = value;
        }

        public double? Tolerance
        {
            get => this.tolerance;
            set => this.tolerance = value;
        }

        public double? Slippage
        {
            get => this.slippage;
            set => this.slippage = value;
        }

        /// <summary>
        /// The account's risk levels as the server sends them with the account (trading, warning and
        /// margin level in percent, the daily loss limit, the loss limit per trade, the drawdown
        /// level); null when not sent. Account.FillAccount copies them to the account.
        /// </summary>
        public double? TradingLevel { get; set; }
        public double? WarningLevel { get; set; }
        public double? MarginLevel { get; set; }
        public double? MaxDailyLossLimit { get; set; }
        public double? LossLimitPerTrade { get; set; }
        public double? MaxDrawdownLevel { get; set; }

        public double? Threshold
        {
            get => this.threshold;
            set => this.threshold = value;
        }

        public int? RetryCount
        {
            get => this.retryCount;
            set => this.retryCount = value;
        }

        public double? Weight
        {
            get => this.weight;
            set => this.weight = value;
        }

        public double? Rate
        {
            get => this.rate;
            set => this.rate = value;
        }

        public bool? IsUrgent
        {
            get => this.isUrgent;
            set => this.isUrgent = value;
        }

        public bool? IsHidden
        {
            get => this.isHidden;
            set => this.isHidden = value;
        }

        public int? Rank
        {
            get => this.rank;
            set => this.rank = value;
        }

        /// <summary>
        /// Runs the base constructor first, so the Code assigned here overrides any code the base
        /// sets.
        /// </summary>
        public TradingRequestMessage() : base()
        {
            this.Code = 14;
            // Gives each new message its own empty lists through the property setters, so two
            // instances never share a positions or executions list from construction.
            this.Positions = new List<AlertSettings2>();
            this.Executions = new List<AlertLevel>();
        }

        /// <summary>
        /// Uses the raw field, not the ClientReference property, so an empty reference does not
        /// fall back to OrderId; for reference null and OrderId "A1" the result is "::" + "" + ":"
        /// + "A1", that is "::" plus ":A1".
        /// </summary>
        public override string ToString() => "::" + this.clientReference + ":" + this.OrderId;

        /// <summary>
        /// Copies the base message state and then a fixed set of fields into msg; properties not
        /// assigned below keep whatever values msg already held.
        /// </summary>
        public override void CopyMessageTo(Message msg)
        {
            // The cast throws InvalidCastException when msg is a Message of a different type,
            // before any field of the target is touched.
            TradingRequestMessage localco = (TradingRequestMessage) msg;
            // Base state is copied before this type's fields, so the field assignments below take
            // effect after the base copy.
            base.CopyMessageTo(msg);
            // OrderId is copied through the property, and the ClientReference backing field is not
            // copied, so the target's ClientReference then reads its own stored value or falls
            // back to the copied OrderId.
            localco.OrderId = this.OrderId;
            localco.Quantity = this.Quantity;
            localco.DisplayQuantity = this.DisplayQuantity;
            localco.AveragePrice = this.AveragePrice;
            localco.LimitPrice = this.LimitPrice;
            localco.StopPrice = this.StopPrice;
            localco.Depth = this.Depth;
            localco.PageIndex = this.PageIndex;
            // Assigns the same Details value to the target, with no new instance created here.
            localco.Details = this.Details;
            // Builds a new list for the target, so adding or removing positions on one message
            // does not change the other, though both lists hold the same element objects; if this
            // message's Positions has been set to null the List constructor throws
            // ArgumentNullException.
            localco.Positions = new List<AlertSettings2>(this.Positions);
            // Commission, Tolerance and Slippage are the last values carried over; Executions,
            // Tags, Metadata and the risk-level properties are not assigned by this method.
            localco.Commission = this.Commission;
            localco.Tolerance = this.Tolerance;
            localco.Slippage = this.Slippage;
        }
    }
}
