/*
 * Holds the state of one order dialog: its ids, account, instrument, amount, prices, integer state
 * and type codes, and a localized reason text. Two events tell listeners about changes. Changing
 * Instrument raises SymbolChanged with the new and old values, while Updated fires only when a
 * caller invokes OnUpdate. No setter raises it. Subscribing and unsubscribing use compare-exchange
 * loops, so handlers added from several threads at once are not lost.
 */
namespace Trading.Orders
{
    using System;
    using ae;
    using bq;
    using hv;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.util;

    /// <summary>
    /// Most setters only store their value with no checks or notification, so callers that change
    /// fields and want listeners informed must call OnUpdate themselves.
    /// </summary>
    public class DialogOrder : DataCacheBusinessObject
    {
        private OrderBook book;
        private EventHandler updated;
        private GAIB instrument;
        private SymbolChangeHandler symbolChanged;
        private bool closed;
        private double amount;
        private Account account;
        /// <summary>
        /// Starts as an empty string rather than null, so Comment can be read before anything
        /// assigns it.
        /// </summary>
        private string comment = "";
        /// <summary>
        /// Defaults to the same localized text as the first entry of ReasonTexts.
        /// </summary>
        private string reason = Localizer.aaqt("order_requ_panel.reason_service_unavailable");
        /// <summary>
        /// Public field, so writes to it bypass any property logic and raise no event.
        /// </summary>
        public ProductType Product;
        /// <summary>
        /// Codes meant for State; Failed is 9 and Unknown is 10, so they are not in declaration
        /// order, and the State setter does not check values against this list.
        /// </summary>
        public const int Created = 0;
        public const int Sent = 1;
        public const int Accepted = 2;
        public const int Rejected = 3;
        public const int Filled = 4;
        public const int Cancelled = 5;
        public const int Replaced = 6;
        public const int Expired = 7;
        public const int Closed2 = 8;
        public const int Unknown = 10;
        public const int Failed = 9;
        private long dialogId;
        private string orderId;
        private string boundToOrderId;
        private int type;
        private int special;
        private string openOrderId;
        private int state;
        private int operationType;
        private int orderType;
        private double newPrice;
        /// <summary>
        /// NaN marks a price not yet set; because any comparison with NaN is false, test it with
        /// double.IsNaN rather than ==. NewPrice, by contrast, starts at 0.
        /// </summary>
        private double price = double.NaN;
        /// <summary>
        /// Public and assigned once in the constructor, stored as UTC.
        /// </summary>
        public DateTime createdAt;

        public OrderBook Book
        {
            get
            {
                return this.book;
            }
            set
            {
                this.book = value;
            }
        }

        public event EventHandler Updated
        {
            add
            {
                // Lock-free add: read the current delegate, build the combined one, and install it
                // only if the field still holds what was read; if another thread changed it
                // meanwhile, CompareExchange returns that newer value and the loop retries against
                // it.
                EventHandler eventHandler = this.updated;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)System.Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.updated, value2, eventHandler2);
                }
                while ((object)eventHandler != (object)eventHandler2);
            }
            remove
            {
                EventHandler eventHandler = this.updated;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    // Same retry loop as add; Delegate.Remove returns null once the last handler
                    // is gone, which leaves the event empty again.
                    EventHandler value2 = (EventHandler)System.Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.updated, value2, eventHandler2);
                }
                while ((object)eventHandler != (object)eventHandler2);
            }
        }

        /// <summary>
        /// Nothing in this class calls this method; it passes EventArgs.Empty, so handlers learn
        /// only that this order changed, not which field did.
        /// </summary>
        public virtual void OnUpdate()
        {
            // The field is read once into a local, so a handler removed on another thread between
            // check and call cannot leave it null at invocation.
            EventHandler handler = this.updated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event SymbolChangeHandler SymbolChanged
        {
            add
            {
                SymbolChangeHandler symbolHandler = this.symbolChanged;
                SymbolChangeHandler symbolHandler2;
                do
                {
                    symbolHandler2 = symbolHandler;
                    SymbolChangeHandler value2 = (SymbolChangeHandler)System.Delegate.Combine(symbolHandler2, value);
                    symbolHandler = System.Threading.Interlocked.CompareExchange<SymbolChangeHandler>(ref this.symbolChanged, value2, symbolHandler2);
                }
                while ((object)symbolHandler != (object)symbolHandler2);
            }
            remove
            {
                SymbolChangeHandler symbolHandler = this.symbolChanged;
                SymbolChangeHandler symbolHandler2;
                do
                {
                    symbolHandler2 = symbolHandler;
                    SymbolChangeHandler value2 = (SymbolChangeHandler)System.Delegate.Remove(symbolHandler2, value);
                    symbolHandler = System.Threading.Interlocked.CompareExchange<SymbolChangeHandler>(ref this.symbolChanged, value2, symbolHandler2);
                }
                while ((object)symbolHandler != (object)symbolHandler2);
            }
        }

        protected virtual void OnSymbolChange(GAIB newSymbol, GAIB oldSymbol)
        {
            // Handlers receive the sender, then the new symbol, then the old one.
            if (this.symbolChanged != null)
            {
                this.symbolChanged(this, newSymbol, oldSymbol);
            }
        }

        public virtual long DialogId
        {
            get
            {
                return this.dialogId;
            }
        }

        public virtual GAIB Instrument
        {
            get
            {
                return this.instrument;
            }
            set
            {
                // The old value is captured before the assignment so handlers get both; the event
                // fires on every set, even when the same instrument is assigned again.
                GAIB gAIB = this.instrument;
                this.instrument = value;
                this.OnSymbolChange(this.instrument, gAIB);
            }
        }

        public string Comment
        {
            get
            {
                return this.comment;
            }
            set
            {
                this.comment = value;
            }
        }

        public virtual Account Account
        {
            get
            {
                return this.account;
            }
            set
            {
                this.account = value;
            }
        }

        public virtual double Amount
        {
            get
            {
                return this.amount;
            }
            set
            {
                this.amount = value;
            }
        }

        public virtual bool Closed
        {
            get
            {
                return this.closed;
            }
            set
            {
                this.closed = value;
            }
        }

        public virtual string OrderId
        {
            get
            {
                return this.orderId;
            }
            set
            {
                this.orderId = value;
            }
        }

        public virtual string OpenOrderId
        {
            get
            {
                return this.openOrderId;
            }
            set
            {
                this.openOrderId = value;
            }
        }

        public virtual int State
        {
            get
            {
                return this.state;
            }
            set
            {
                this.state = value;
            }
        }

        public virtual int OperationType
        {
            get
            {
                return this.operationType;
            }
            set
            {
                this.operationType = value;
            }
        }

        public virtual int OrderType
        {
            get
            {
                return this.orderType;
            }
            set
            {
                this.orderType = value;
            }
        }

        public virtual double Price
        {
            get
            {
                return this.price;
            }
            set
            {
                this.price = value;
            }
        }

        public virtual double NewPrice
        {
            get
            {
                return this.newPrice;
            }
            set
            {
                this.newPrice = value;
            }
        }

        public virtual string BoundToOrderId
        {
            get
            {
                return this.boundToOrderId;
            }
            set
            {
                this.boundToOrderId = value;
            }
        }

        public virtual int Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }

        public virtual int Special
        {
            get
            {
                return this.special;
            }
            set
            {
                this.special = value;
            }
        }

        /// <summary>
        /// Builds a fresh array on each read, localized at that moment, so changing the returned
        /// array affects no other caller; entries run from service unavailable at index 0 to
        /// requote at index 4.
        /// </summary>
        public static string[] ReasonTexts
        {
            get
            {
                return new string[]{Localizer.aaqt("order_requ_panel.reason_service_unavailable"), Localizer.aaqt("order_requ_panel.reason_request_timeout"), Localizer.aaqt("order_requ_panel.reason_request_unprocessible"), Localizer.aaqt("order_requ_panel.reason_technical_break"), Localizer.aaqt("order_requ_panel.reason_requote")};
            }
        }

        public string Reason
        {
            get
            {
                return this.reason;
            }
            set
            {
                this.reason = value;
            }
        }

        /// <summary>
        /// dialogId has no setter, so it is fixed for the object's lifetime.
        /// </summary>
        public DialogOrder(long dialogId, DataCache2 dataCache) : base(dataCache)
        {
            this.dialogId = dialogId;
            // ToUniversalTime converts Local times and treats Unspecified ones as local, so the
            // stored value depends on the Kind that Utils.ayqh returns.
            this.createdAt = Utils.ayqh.ToUniversalTime();
        }

        /// <summary>
        /// Shows the account's text in lists, or an empty string while no account is set.
        /// </summary>
        public override string ToString()
        {
            if (this.account == null)
            {
                return "";
            }
            return this.account.ToString();
        }
    }
}
