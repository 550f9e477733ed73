/*
 * Common base for orders and positions. It holds their identity (id, tradable id, route, account),
 * side, amount, price, instrument and owning data cache, and keeps itself current from quotes.
 * Subscribe looks up the instrument by tradable id and route. It then copies expiry, put/call and
 * strike, pushes the last quote, and registers for quotes, trades when the price source needs
 * them, and the instrument's events; Unsubscribe removes these. Stop-loss and take-profit prices
 * are not stored here but read from and written to bound protective orders in the open-orders
 * cache. Many one-line getters expose the same values under other names, and Changed handlers are
 * added lock-free and fired by RaiseChanged.
 */
using System;
using System.Threading;
using App.Alerts;
using App.Messages;
using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Indicators;
using TradeHistory;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Orders;
using AlertLevel = com.TalnoNor.Trading.cache.AlertLevel;

namespace OrderTypes
{
	public abstract partial class PositionBase : IDisposable, IQuoteListener
	{
		/// <summary>
		/// Backs Instrument and every alias getter; Subscribe overwrites it with the lookup result,
		/// which can be null.
		/// </summary>
		public IInstrument instrument;

		public readonly DataCache2 dataCache;

		private readonly string id;

		protected QuoteController quoteController;

		private Account account;

		private string tradableId;

		private int operation;

		private double amount;

		private double price;

		private int routeId;

		public ProductType ProductCategory;

		private EventHandler changed;

		private DateTime creationTime;

		private DateTime updatedAt;

		private long contractCount;

		public int putCall;

		private int expiryYear;

		private int expiryMonth;

		private int expiryDay;

		/// <summary>
		/// -1 until a subclass sets Tag through its protected setter.
		/// </summary>
		private int tag = -1;

		private double strikePrice;

		/// <summary>
		/// NaN until a subclass sets it, so GetCurrentPrice reads NaN before then.
		/// </summary>
		private double averagePrice = double.NaN;

		private string comment = "";

		private double profit;

		private bool isActive;

		/// <summary>
		/// The four labels are static and stay null until InitializeLabels runs; GetDescription
		/// reads them.
		/// </summary>
		private static string buyLabel;

		private static string sellLabel;

		private static string longLabel;

		private static string shortLabel;

		/// <summary>
		/// Values go through the property setters; the instrument stays unset until Subscribe finds
		/// it, and UpdatedAt starts equal to the creation time.
		/// </summary>
		protected PositionBase(DataCache2 dataCache, QuoteController quoteController, string id, string tradableId, int routeId, Account acc, double amount, double price, int operation, DateTime created)
		{
			this.dataCache = dataCache;
			this.quoteController = quoteController;
			this.id = id;
			this.TradableId = tradableId;
			this.RouteId = routeId;
			this.Account = acc;
			this.Amount = amount;
			this.Price = price;
			this.Operation = operation;
			this.CreatedAt = created;
			this.UpdatedAt = created;
		}

		public IInstrument Instrument
		{
			get
			{
				return this.instrument;
			}
			set
			{
				this.instrument = value;
			}
		}

		/// <summary>
		/// The instrument, under the name the order cache uses.
		/// </summary>
		public IInstrument Symbol => this.instrument;

		/// <summary>
		/// The instrument and the data cache under the names the order executor and the chart use.
		/// </summary>
		public IInstrument InstrumentInfo => this.instrument;

		/// <summary>The instrument on its route, under the modify-order panel's name.</summary>
		public IInstrument InstrumentRoute => this.instrument;

		public IInstrument Contract => this.instrument;

		public DataCache2 Cache => this.dataCache;

		// The getters the positions and orders panels and the order entry call on both kinds.
		public IInstrument GetInstrument() => this.instrument;

		public Account GetAccount() => this.Account;

		// The instrument and the account under the names the scalper's take-profit marker checks them by.
		public IInstrument InstrumentKey => this.instrument;

		public Account GetAccountKey() => this.Account;

		public double GetQuantity() => this.Amount;

		public double GetAmount() => this.Amount;

		public int GetSide() => this.Operation;

		public double GetOpenPrice() => this.Price;

		public double GetPrice() => this.Price;

		/// <summary>The current market price the quotes keep (AveragePrice: the close price of a position, the market price of an order).</summary>
		public double GetCurrentPrice() => this.AveragePrice;

		/// <summary>The order's or position's id as the modify screens read it (PositionId).</summary>
		public string GetOrderID() => this.PositionId;

		/// <summary>A buy (long) order or position.</summary>
		public bool IsLong() => this.Operation == 10000;

		/// <summary>The instrument's short name, as the menus show it.</summary>
		public string GetSymbolName() => this.InstrumentShortName;

		// The back test's names: the tradable id, the quote route (EffectiveRouteId) and the change notice (RaiseChanged).
		public string GetTradableId() => this.TradableId;

		public int GetQuoteRouteId() => this.EffectiveRouteId;

		/// <summary>The number the modify panel shows for the order or position (its PositionId).</summary>
		public string GetOrderNumber() => this.PositionId;

		public string GetRoute() => this.RouteName;

		public string GetComment() => this.Comment;

		public string GetComments() => this.Comment;

		public string GetRouteName() => this.RouteName;

		// The order number or position id.
		public string GetId() => this.PositionId;

		/// <summary>The key of the item's table row (its id).</summary>
		public string GetItemId() => this.PositionId;

		public double GetStrikePrice() => this.StrikePrice;

		public DateTime GetCreationTime() => this.CreatedAt;

		public DateTime GetOpenTime() => this.CreatedAt;

		public DataCache2 GetDataCache() => this.dataCache;

		public DataCache2 GetConnection() => this.dataCache;

		public DataCache2 GetOwnerCache() => this.dataCache;

		public IInstrument GetTradingInstrument() => this.instrument;

		public string GetUniqueId() => this.PositionId;

		public string GetInstrumentFullName() => this.FullName;

		public IInstrument GetInstrumentInfo() => this.instrument;

		/// <summary>The item changed (Changed, under the rows' name).</summary>
		public event EventHandler Updated
		{
			// Forwards to Changed, so both names share one handler list and RaiseChanged fires
			// handlers added through either.
			add { this.Changed += value; }
			remove { this.Changed -= value; }
		}

		public void AddChangedHandler(EventHandler handler) => this.Changed += handler;

		public void RemoveChangedHandler(EventHandler handler) => this.Changed -= handler;

		/// <summary>The id of the group the order was placed in (ContractCount holds it).</summary>
		public long GetGroupId() => this.ContractCount;

		/// <summary>
		/// True only when ContractCount is above 1, so a stored group id of 0 or 1 reads as no
		/// group.
		/// </summary>
		public bool HasGroupId() => this.IsMultiContract;

		public bool IsFutures() => this.instrument != null && this.instrument.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.FUTURES;

		public bool IsForward() => this.instrument != null && this.instrument.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.FORWARD;

		public DataCache2 DataCache
		{
			get
			{
				return this.dataCache;
			}
		}

		public string PositionId
		{
			get
			{
				return this.id;
			}
		}

		public Account Account
		{
			get
			{
				return this.account;
			}
			protected set
			{
				this.account = value;
			}
		}

		public string TradableId
		{
			get
			{
				return this.tradableId;
			}
			protected set
			{
				this.tradableId = value;
			}
		}

		public int Operation
		{
			get
			{
				return this.operation;
			}
			protected set
			{
				this.operation = value;
			}
		}

		public double Amount
		{
			get
			{
				return this.amount;
			}
			protected set
			{
				this.amount = value;
			}
		}

		public double Price
		{
			get
			{
				return this.price;
			}
			protected set
			{
				this.price = value;
			}
		}

		public int RouteId
		{
			get
			{
				return this.routeId;
			}
			protected set
			{
				this.routeId = value;
			}
		}

		public int EffectiveRouteId
		{
			// The instrument's quote route wins when the instrument is known. For example, RouteId
			// 3 with an instrument whose QuoteRouteId is 7 gives 7, and gives 3 while no
			// instrument is set.
			get
			{
				IInstrument inst = this.instrument;
				return (inst != null) ? inst.QuoteRouteId : this.RouteId;
			}
		}

		public int Tag
		{
			get
			{
				return this.tag;
			}
			protected set
			{
				this.tag = value;
			}
		}

		public void RaiseChanged()
		{
			// Copied to a local first, so a concurrent removal between the null check and the call
			// cannot leave it null at the call.
			EventHandler eventHandler = this.changed;
			if (eventHandler == null)
			{
				return;
			}
			eventHandler(this, EventArgs.Empty);
		}

		public event EventHandler Changed
		{
			// Adds without a lock: a combined delegate is built from a snapshot and stored only if
			// the field still holds that snapshot; otherwise the loop retries with the value
			// found.
			add
			{
				EventHandler eventHandler = this.changed;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.changed, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			// Same compare-and-swap loop as add, using Delegate.Remove on the snapshot.
			remove
			{
				EventHandler eventHandler = this.changed;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.changed, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}

		internal DateTime CreationTime
		{
			get
			{
				return this.creationTime;
			}
			private set
			{
				this.creationTime = value;
			}
		}

		/// <summary>
		/// Public read/write face of the internal CreationTime.
		/// </summary>
		public DateTime CreatedAt
		{
			get
			{
				return this.CreationTime;
			}
			set
			{
				this.CreationTime = value;
			}
		}

		public DateTime UpdatedAt
		{
			get
			{
				return this.updatedAt;
			}
			set
			{
				this.updatedAt = value;
			}
		}

		public bool IsMultiContract
		{
			get
			{
				return this.ContractCount > 1L;
			}
		}

		public long ContractCount
		{
			get
			{
				return this.contractCount;
			}
			set
			{
				this.contractCount = value;
			}
		}

		public int ExpiryYear
		{
			// A stored 0 means unset. The instrument's expiry year is then returned while it is
			// after 2000; otherwise 0 is returned.
			get
			{
				if (this.expiryYear == 0 && this.Instrument.ExpDate.Year > 2000)
				{
					return this.Instrument.ExpDate.Year;
				}
				return this.expiryYear;
			}
			set
			{
				this.expiryYear = value;
			}
		}

		public int ExpiryDay
		{
			// As ExpiryYear, but any day above 0 from the instrument's expiry date replaces a
			// stored 0.
			get
			{
				if (this.expiryDay == 0 && this.Instrument.ExpDate.Day > 0)
				{
					return this.Instrument.ExpDate.Day;
				}
				return this.expiryDay;
			}
			set
			{
				this.expiryDay = value;
			}
		}

		public int ExpiryMonth
		{
			// As ExpiryDay, for the month.
			get
			{
				if (this.expiryMonth == 0 && this.Instrument.ExpDate.Month > 0)
				{
					return this.Instrument.ExpDate.Month;
				}
				return this.expiryMonth;
			}
			set
			{
				this.expiryMonth = value;
			}
		}

		public double StrikePrice
		{
			// A stored 0 falls back to the instrument's strike when an instrument with a positive
			// strike is set; IsOption and IsActive depend on this value.
			get
			{
				if (this.strikePrice == 0.0 && this.Instrument != null && this.Instrument.StrikePrice > 0.0)
				{
					return this.Instrument.StrikePrice;
				}
				return this.strikePrice;
			}
			set
			{
				this.strikePrice = value;
			}
		}

		public string RouteName
		{
			// Gives "" rather than null when there is no instrument or it has no route name.
			get
			{
				IInstrument inst = this.instrument;
				return ((inst != null) ? inst.RouteName : null) ?? "";
			}
		}

		public double AveragePrice
		{
			get
			{
				return this.averagePrice;
			}
			protected set
			{
				this.averagePrice = value;
			}
		}

		public string Comment
		{
			get
			{
				return this.comment;
			}
			// Null and the text "null" after trimming (for example " null ") are stored as "", so
			// Comment never returns null.
			set
			{
				if (value == null || value.Trim() == "null")
				{
					this.comment = "";
					return;
				}
				this.comment = value;
			}
		}

		internal double Profit
		{
			get
			{
				return this.profit;
			}
			set
			{
				this.profit = value;
			}
		}

		public double GetCrossRate()
		{
			// Asks the data cache's cross-rate cache for this instrument, passing a default
			// AlertLevel.
			return this.dataCache.crossRatesCache.GetCrossPrice(this.instrument, default(AlertLevel));
		}

		public string InstrumentDisplayName
		{
			get
			{
				IInstrument inst = this.instrument;
				if (inst == null)
				{
					return "";
				}
				return inst.DisplayName;
			}
		}

		public string InstrumentShortName
		{
			get
			{
				IInstrument inst = this.instrument;
				if (inst == null)
				{
					return "";
				}
				return inst.ShortName;
			}
		}

		public string FullName
		{
			// Same text as InstrumentDisplayName: the instrument's DisplayName, or "" without an
			// instrument.
			get
			{
				IInstrument inst = this.instrument;
				if (inst == null)
				{
					return "";
				}
				return inst.DisplayName;
			}
		}

		/// <summary>
		/// Set only in Subscribe, to IsOption(); it stays false if Subscribe finds no instrument or
		/// the cache is not ready.
		/// </summary>
		public bool IsActive
		{
			get
			{
				return this.isActive;
			}
			private set
			{
				this.isActive = value;
			}
		}

		/// <summary>
		/// There is no backing field; the value lives in the bound protective order, and 0 means
		/// there is no such order.
		/// </summary>
		protected internal double StopLoss
		{
			get
			{
				return this.GetProtectionPrice(true);
			}
			set
			{
				this.SetProtectionPrice(true, value);
			}
		}

		protected internal double TakeProfit
		{
			get
			{
				return this.GetProtectionPrice(false);
			}
			set
			{
				this.SetProtectionPrice(false, value);
			}
		}

		public bool HasProtection
		{
			get
			{
				return this.HasSL || this.HasTP;
			}
		}

		/// <summary>
		/// Subclasses supply these flags; HasProtection is true when HasSL or HasTP is.
		/// </summary>
		public abstract bool HasStopLossLimit { get; }

		public abstract bool IsActivatedLimit { get; }

		public abstract bool HasSL { get; }

		public abstract bool HasSlTrailingStop { get; }

		public abstract bool HasTP { get; }

		public abstract void newQuote(QuoteMessage message);

		/// <summary>
		/// Finds the bound order by the id from GetProtectionOrderId; returns 0 without a data
		/// cache or without that order.
		/// </summary>
		private double GetProtectionPrice(bool isSL)
		{
			if (this.dataCache == null)
			{
				return 0.0;
			}
			ProtectiveOrder order = this.dataCache.OpenOrdersCache.GetOrderById(this.GetProtectionOrderId(isSL));
			if (order != null)
			{
				return order.Price;
			}
			return 0.0;
		}

		/// <summary>
		/// Outcome by input. A value of 0 with an existing order sends a cancel to the vendor
		/// stream when one exists. A positive value with no order creates one, and a positive value
		/// with an order edits it. Other combinations, such as 0 with no order or any negative
		/// value, change nothing.
		/// </summary>
		private void SetProtectionPrice(bool isSL, double value)
		{
			if (this.dataCache == null)
			{
				return;
			}
			ProtectiveOrder order = this.dataCache.OpenOrdersCache.GetOrderById(this.GetProtectionOrderId(isSL));
			if (value == 0.0 && order != null)
			{
				GroupedOrderMessage cancelMessage = OrderExecutor.CreateCancelOrderMessage(order, null, null, ActiveTradeManager.PlacedFrom.OTHER);
				if (this.dataCache.VendorStream != null)
				{
					this.dataCache.VendorStream.CancelOrder(cancelMessage);
				}
			}
			if (order == null && value > 0.0)
			{
				// CreateProtectionOrder throws InvalidOperationException unless this object is a
				// ProtectiveOrder, so this branch throws for other subclasses.
				OpenOrderMessage openMessage = this.CreateProtectionOrder(isSL, value);
				// The built message goes to the data cache's newMessage, with this object as
				// sender, before any server request.
				this.dataCache.newMessage(this, openMessage);
				// The protection order goes to the server as a new order bound to this one
				// (through the order gateway, as the other order requests).
				OrderExecutor executor = this.dataCache.ConnectionManager;
				if (this.dataCache.TradeConnection != null && executor != null && this.Instrument != null)
				{
					// Side, quantity, time in force and order type come from the message just
					// built; the price is the requested value and this PositionId is passed along.
					var request = executor.CreateOrderMessage(this.Instrument, openMessage.BuySell, openMessage.Quantity, value, double.NaN, openMessage.TimeInForce, openMessage.OrderType, this.Account, this.RouteId, 0L, string.Empty, string.Empty, this.PositionId, -1, null, DateTime.MinValue, false, true);
					executor.PlaceOrder(request);
				}
			}
			if (order != null && value > 0.0)
			{
				// Time, price and status change only when the price differs; the Position2 link
				// below is refreshed in both cases.
				if (order.Price != value)
				{
					order.LastUpdateTime = Utils.ServerUtcTime;
					order.Price = value;
					order.Status = OrderStatus.STATUS_REPLACED;
				}
				// For a Position2 the order is stored as StopLossOrder or TakeProfitOrder
				// according to isSL.
				Position2 position = this as Position2;
				if (position != null)
				{
					if (isSL)
					{
						position.StopLossOrder = order;
						return;
					}
					position.TakeProfitOrder = order;
				}
			}
		}

		private string GetProtectionOrderId(bool isStop)
		{
			// Reads and creates use this same id, so an order created here is the one later reads
			// look up.
			return ProtectiveOrder.BuildBoundOrderId(this.PositionId, isStop);
		}

		private OpenOrderMessage CreateProtectionOrder(bool isStop, double price)
		{
			ProtectiveOrder order = this as ProtectiveOrder;
			if (order == null)
			{
				throw new InvalidOperationException();
			}
			OpenOrderMessage message = new OpenOrderMessage();
			message.OrderNumber = this.GetProtectionOrderId(isStop);
			message.Price = price;
			// The order type, time in force and status are fixed codes picked here.
			message.OrderType = isStop ? 10072 : 10071;
			message.BoundToOrderId = this.PositionId;
			if (this.Account != null)
			{
				message.Account = this.Account.AccountId;
			}
			message.TradableId = this.TradableId;
			// Opposite side: Operation 10000 gives 10001, and any other value gives 10000.
			message.BuySell = (this.Operation == 10000) ? 10001 : 10000;
			// Always positive; an Amount of -5 sends 5.
			message.Quantity = Math.Abs(this.Amount);
			// The time and disclosed quantity are read through the ProtectiveOrder view of this
			// object.
			message.UTCDateTime = order.CreatedAt;
			message.Comment = "";
			message.TimeInForce = 10008;
			message.RouteID = this.RouteId;
			message.Replaceable = false;
			message.Active = false;
			message.OrderStatus = OrderStatus.STATUS_NEW;
			message.DisClosedQuantity = order.DisclosedQuantity;
			message.ProductType = this.ProductCategory;
			return message;
		}

		/// <summary>
		/// Empty here; subclasses may override it.
		/// </summary>
		public virtual void Dispose()
		{
		}

		protected void Unsubscribe()
		{
			// Returns early without a quote controller or an instrument. Otherwise it removes what
			// Subscribe added, with the trades listener under the same UsesTradePrices test.
			if (this.quoteController == null)
			{
				return;
			}
			if (this.instrument == null)
			{
				return;
			}
			this.instrument.Update -= this.OnInstrumentUpdate;
			this.instrument.NewQuote -= this.UpdateQuote;
			this.instrument?.UnsubscribeListener(this, SubscriptionFlags.Quotes, default(SubscriptionSource));
			if (this.UsesTradePrices)
			{
				this.instrument?.UnsubscribeListener(this, SubscriptionFlags.Trades, default(SubscriptionSource));
			}
		}

		public void Subscribe()
		{
			// Looked up again on every call; when it is null or the cache is not ready, nothing
			// else runs.
			this.instrument = this.dataCache.Instruments.GetInstrumentByTradableRoute(this.TradableId, this.RouteId);
			if (this.instrument != null && this.DataCache.IsReady)
			{
				this.ExpiryYear = this.instrument.ExpDate.Year;
				this.ExpiryMonth = this.instrument.ExpDate.Month;
				this.ExpiryDay = this.instrument.ExpDate.Day;
				this.putCall = this.instrument.PutCall;
				// Writing StrikePrice back to itself stores the fallback: with a stored 0 and an
				// instrument strike of 50, the getter returns 50, which is then kept.
				this.StrikePrice = this.StrikePrice;
				// Must follow the strike step, since IsOption reads StrikePrice.
				this.IsActive = this.IsOption();
				Quote1Message quote1Message = this.instrument.GetLastQuote(QuoteValid.Last);
				// Without a cached last quote, the trade connection is asked for one.
				if (quote1Message == null && this.instrument.DataCache.TradeConnection != null)
				{
					quote1Message = this.instrument.DataCache.TradeConnection.GetInstrumentLastQuote(this.instrument);
				}
				// Forward instruments get no quote pushed here. When the cache's trade connection
				// is the trade panel's manager, neither the quote nor the subscriptions below
				// happen.
				if (quote1Message != null && this.instrument.InstrType != InstrumentTypeEnum.FORWARD && this.dataCache.TradeConnection != TradeApplication.TradePanel.TradeManager)
				{
					this.newQuote(quote1Message);
				}
				if (this.dataCache.TradeConnection != TradeApplication.TradePanel.TradeManager)
				{
					this.instrument.SubscribeListener(this, SubscriptionFlags.Quotes, default(SubscriptionSource));
					if (this.UsesTradePrices)
					{
						this.instrument.SubscribeListener(this, SubscriptionFlags.Trades, default(SubscriptionSource));
					}
					this.instrument.Update += this.OnInstrumentUpdate;
					this.instrument.NewQuote += this.UpdateQuote;
					// One call right after subscribing brings the item up to date without waiting
					// for the next event.
					this.UpdateQuote();
				}
			}
		}

		private void OnInstrumentUpdate(object sender, EventArgs e)
		{
			this.UpdateQuote();
		}

		public void UpdateQuote()
		{
			if (this.instrument == null)
			{
				return;
			}
			// Feeds the last quote to newQuote, skipping forwards. It then feeds the last trade
			// when a trade connection exists and ProtectiveOrder.ShouldUseSessionQuotes allows it;
			// each step is skipped when its message is missing.
			Quote1Message lastQuote = this.instrument.GetLastQuote(QuoteValid.Last);
			if (lastQuote != null && this.instrument.InstrType != InstrumentTypeEnum.FORWARD)
			{
				this.newQuote(lastQuote);
			}
			if (this.dataCache.TradeConnection != null && ProtectiveOrder.ShouldUseSessionQuotes(this.instrument))
			{
				Quote3Message lastTrade = this.dataCache.TradeConnection.GetLastTrade((this.instrument != null) ? this.instrument.InstrumentDescription : null);
				if (lastTrade != null)
				{
					this.newQuote(lastTrade);
				}
			}
		}

		private bool UsesTradePrices
		{
			get
			{
				// True when the current price comes from trades or level-1 main only; Subscribe
				// and Unsubscribe then handle the trades listener too.
				return this.instrument != null && (this.instrument.CurPriceSource == CurPriceSource.Trades || this.instrument.CurPriceSource == CurPriceSource.Level1MainOnly);
			}
		}

		public double GetProfitInCurrency(bool useAccountCurr)
		{
			// With useAccountCurr or no account, the stored Profit is returned. Otherwise it is
			// divided by the account's cross price: 200 with a cross price of 2 gives 100.
			if (useAccountCurr || this.Account == null)
			{
				return this.Profit;
			}
			return this.Profit / this.Account.getCrossPrice();
		}

		public bool IsOption()
		{
			// Any positive strike counts, including one taken from the instrument.
			return this.StrikePrice > 0.0;
		}

		public string GetDescription(bool showExpStrike, bool isPositionShortLongWords = false, ClientSettings sett = null)
		{
			string text = null;
			// Operation 10000 gives the buy (or long) label, 10001 and 10002 the sell (or short)
			// label, and any other value null.
			int num = this.Operation;
			if (num != 10000)
			{
				if (num == 10001 || num == 10002)
				{
					text = (isPositionShortLongWords ? PositionBase.shortLabel : PositionBase.sellLabel);
				}
			}
			else
			{
				text = (isPositionShortLongWords ? PositionBase.longLabel : PositionBase.buyLabel);
			}
			// Options with showExpStrike get: label, put/call name, expiry day, the month name
			// from key general.month.<month>, and year, separated by spaces, then " strike " and
			// the strike.
			if (showExpStrike && this.IsOption())
			{
				string[] array = new string[11];
				array[0] = text;
				array[1] = " ";
				array[2] = ActiveTradeManager.GetPutCallName(this.putCall);
				array[3] = " ";
				array[4] = ActiveTradeManager.GetExpirationDay(this.ExpiryYear, this.ExpiryMonth, this.ExpiryDay).ToString();
				array[5] = " ";
				array[6] = Localization2.Translate("general.month." + this.ExpiryMonth.ToString());
				array[7] = " ";
				array[8] = this.ExpiryYear.ToString();
				array[9] = " strike ";
				array[10] = this.StrikePrice.ToString();
				text = string.Concat(array);
			}
			return text;
		}

		public static void InitializeLabels()
		{
			// Must run before GetDescription, or the labels stay null. Buy and sell use the
			// trading keys and long and short the position keys, built from the names of
			// operations 10000 and 10001.
			PositionBase.buyLabel = Localization2.Translate("general.trading." + ActiveTradeManager.GetOperationName(10000));
			PositionBase.sellLabel = Localization2.Translate("general.trading." + ActiveTradeManager.GetOperationName(10001));
			PositionBase.longLabel = Localization2.Translate("general.trading.position." + ActiveTradeManager.GetOperationName(10000));
			PositionBase.shortLabel = Localization2.Translate("general.trading.position." + ActiveTradeManager.GetOperationName(10001));
		}
	}
}
