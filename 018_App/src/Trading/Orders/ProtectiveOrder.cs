/*
 * Extends OrderPosition with the state of one working order, fed by OpenOrderMessage updates and
 * by quotes. ApplyOpenOrder copies the message fields, clears the stop-loss and take-profit
 * settings when the order names a position, and finishes with JAAB. newQuote derives
 * ReferencePrice and AwAB from the bid, ask or last price, and moves baxv for trailing order type
 * 10034. Related orders are found through aoxp.axlz lookups by BoundToOrderId and PositionId,
 * where "-1" means none. NaN marks an unset stop-loss, stop-loss limit or take-profit price, which
 * HasSL, HasTP and the related checks test.
 */
using ap;
using at;
using bq;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.message;
using dz;
using hv;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LorbeVik.Cache.Orders;

namespace Trading.Orders
{
	public class ProtectiveOrder : OrderPosition
	{
		private PriceType stopLossPriceType;

		private PriceType takeProfitPriceType;

		private int orderType;

		private string careComment;

		private string positionId;

		private OrderStatus status;

		private bool isPending;

		private double sharesFilled;

		private double reservedAmount;

		private double stopLimit;

		private int timeInForce;

		private DateTime expireTime;

		private string instrumentShortName;

		private string tradingSymbol;

		private ChangeHandler recalculated;

		private EventHandler statusChanged;

		private string ocoGroupId;

		private string clientOrderId;

		private double disclosedQuantity;

		private bool isAutoTradeOrder;

		private bool isActive;

		private bool isRealActive;

		/// <summary>
		/// Marks no bound order or position. boundToOrderId starts with this value, so a new order
		/// is unbound until an id is set.
		/// </summary>
		protected const string NoneMarker = "-1";

		/// <summary>
		/// Copied from each OpenOrderMessage. SlTpHolder carries SlTriggerPrice and TpTriggerPrice
		/// but not this one.
		/// </summary>
		public TriggerPrice? SlTpTriggerPrice;

		public TriggerPrice? SlTriggerPrice;

		public TriggerPrice? TpTriggerPrice;

		private bool? isAllowOtherTrading;

		/// <summary>
		/// Set by newQuote once AwAB has been assigned; nothing here sets it back to false.
		/// </summary>
		public bool HasPrice;

		private DateTime lastUpdateTime;

		private double trailingOffset;

		private string externalId;

		private int? externalStatus;

		private bool? isActivated;

		private double averageFilledPrice;

		private OrderExecutionType? executionType;

		/// <summary>
		/// A new OrderRequest is built on every read from the current stop-loss and take-profit
		/// fields, so editing the returned object does not change this order.
		/// </summary>
		public override OrderRequest SlTpHolder
		{
			get
			{
				return new OrderRequest
				{
					afpq = this.stopLossPriceType,
					afpm = this.stopLossPrice,
					afpn = this.stopLossLimitPrice,
					afps = this.takeProfitPriceType,
					afpo = this.takeProfitPrice,
					afpp = this.SlTriggerPrice,
					afpr = this.TpTriggerPrice
				};
			}
		}

		/// <summary>
		/// Passes baxo, whether baxt equals 10000, true for the stop-loss side, baxv, and the stop
		/// price with its type to aefh. TakeProfitPoints makes the same call with false and the
		/// take-profit values.
		/// </summary>
		public double StopLossPoints
		{
			get
			{
				OrderRequest slTpHolder = SlTpHolder;
				return OffsetModeCalculator.aefh(baxo, (baxt == 10000), true, baxv, slTpHolder.afpm, slTpHolder.afpq);
			}
		}

		public double StopLossLimitPoints
		{
			get
			{
				OrderRequest slTpHolder = SlTpHolder;
				return OffsetModeCalculator.aefi(baxo, (baxt == 10000), baxv, slTpHolder.afpm, slTpHolder.afpn, slTpHolder.afpq);
			}
		}

		public double TakeProfitPoints
		{
			get
			{
				OrderRequest slTpHolder = SlTpHolder;
				return OffsetModeCalculator.aefh(baxo, (baxt == 10000), false, baxv, slTpHolder.afpo, slTpHolder.afps);
			}
		}

		public double StopLossDistance
		{
			get
			{
				OrderRequest slTpHolder = SlTpHolder;
				return OffsetModeCalculator.aefj(baxo, baxv, slTpHolder.afpm, slTpHolder.afpq);
			}
		}

		public double StopLossLimitDistance
		{
			get
			{
				OrderRequest slTpHolder = SlTpHolder;
				return OffsetModeCalculator.aefk(baxo, slTpHolder.afpm, slTpHolder.afpn, slTpHolder.afpq);
			}
		}

		public double TakeProfitDistance
		{
			get
			{
				OrderRequest slTpHolder = SlTpHolder;
				return OffsetModeCalculator.aefj(baxo, baxv, slTpHolder.afpo, slTpHolder.afps);
			}
		}

		/// <summary>
		/// NaN means no stop-loss limit. ApplyOpenOrder resets it to NaN for orders bound to a
		/// position.
		/// </summary>
		public override bool HasStopLossLimit => !double.IsNaN(stopLossLimitPrice);

		/// <summary>
		/// True only for order type 10033 with IsActivated explicitly true; an unset value reads as
		/// false.
		/// </summary>
		public override bool IsActivatedLimit
		{
			get
			{
				if (OrderType == 10033 && IsActivated.HasValue)
				{
					return IsActivated.Value;
				}
				return false;
			}
		}

		public override bool HasSL => !double.IsNaN(stopLossPrice);

		/// <summary>
		/// Needs both a stop-loss price and the TrailingStop type.
		/// </summary>
		public override bool HasSlTrailingStop => !double.IsNaN(stopLossPrice) && stopLossPriceType == PriceType.TrailingStop;

		public override bool HasTP => !double.IsNaN(takeProfitPrice);

		/// <summary>
		/// Uses the bid side of the last valid quote, with spread, when baxt is not 10000, and the
		/// ask side when it is. With no valid quote it falls back to baxv.
		/// </summary>
		private double QuotePrice
		{
			get
			{
				Quote1Message lastQuote = aoxo.GetLastQuote(QuoteValid.Valid);
				if (lastQuote != null)
				{
					if (baxt != 10000)
					{
						return lastQuote.BidSpread(baxr, baxo, true);
					}
					return lastQuote.AskSpread(baxr, baxo, true);
				}
				return baxv;
			}
		}

		public int OrderType
		{
			get
			{
				return this.orderType;
			}
			private set
			{
				this.orderType = value;
			}
		}

		public string GetCareComment() { return CareComment; }

		public string CareComment
		{
			get
			{
				return this.careComment;
			}
			set
			{
				this.careComment = value;
			}
		}

		public string PositionId
		{
			get
			{
				return this.positionId;
			}
			set
			{
				this.positionId = value;
			}
		}

		/// <summary>
		/// Every assignment raises StatusChanged, even when the value is unchanged.
		/// </summary>
		public OrderStatus Status
		{
			get
			{
				return this.status;
			}
			set
			{
				this.status = value;
				this.RaiseStatusChanged();
			}
		}

		public string RemoteId
		{
			get
			{
				return this.remoteId;
			}
			private set
			{
				this.remoteId = value;
			}
		}

		public bool IsPending
		{
			get
			{
				return this.isPending;
			}
			set
			{
				this.isPending = value;
			}
		}

		public double SharesFilled
		{
			get
			{
				return this.sharesFilled;
			}
			private set
			{
				this.sharesFilled = value;
			}
		}

		public double ReservedAmount
		{
			get
			{
				return this.reservedAmount;
			}
			private set
			{
				this.reservedAmount = value;
			}
		}

		public double StopLimit
		{
			get
			{
				return this.stopLimit;
			}
			private set
			{
				this.stopLimit = value;
			}
		}

		public int TimeInForce
		{
			get
			{
				return this.timeInForce;
			}
			private set
			{
				this.timeInForce = value;
			}
		}

		public DateTime ExpireTime
		{
			get
			{
				return this.expireTime;
			}
			private set
			{
				this.expireTime = value;
			}
		}

		public string InstrumentShortName
		{
			get
			{
				return this.instrumentShortName;
			}
			private set
			{
				this.instrumentShortName = value;
			}
		}

		public string TradingSymbol
		{
			get
			{
				return this.tradingSymbol;
			}
			private set
			{
				this.tradingSymbol = value;
			}
		}

		/// <summary>
		/// A missing name reads as null, since the Hashtable indexer does not throw for absent
		/// keys. SetAttribute adds or overwrites.
		/// </summary>
		protected object GetAttribute(string name)
		{
			return this.attributes[name];
		}

		protected void SetAttribute(string name, object value)
		{
			this.attributes[name] = value;
		}

		public void RaiseRecalculated()
		{
			if (this.recalculated != null)
			{
				this.recalculated();
			}
		}

		/// <summary>
		/// Uses the same compare-and-swap retry as AccountLoader.DataLoaded, so concurrent
		/// subscriptions are not lost.
		/// </summary>
		public event ChangeHandler Recalculated
		{
			add
			{
				ChangeHandler handler = this.recalculated;
				ChangeHandler handler2;
				do
				{
					handler2 = handler;
					ChangeHandler value2 = (ChangeHandler)Delegate.Combine(handler2, value);
					handler = Interlocked.CompareExchange(ref this.recalculated, value2, handler2);
				}
				while ((object)handler != handler2);
			}
			remove
			{
				ChangeHandler handler = this.recalculated;
				ChangeHandler handler2;
				do
				{
					handler2 = handler;
					ChangeHandler value2 = (ChangeHandler)Delegate.Remove(handler2, value);
					handler = Interlocked.CompareExchange(ref this.recalculated, value2, handler2);
				}
				while ((object)handler != handler2);
			}
		}

		public event EventHandler StatusChanged
		{
			add
			{
				EventHandler eventHandler = this.statusChanged;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref this.statusChanged, value2, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler eventHandler = this.statusChanged;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref this.statusChanged, value2, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
		}

		public void RaiseStatusChanged()
		{
			if (this.statusChanged != null)
			{
				this.statusChanged(this, EventArgs.Empty);
			}
		}

		public string BoundToOrderId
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

		public string OcoGroupId
		{
			get
			{
				return this.ocoGroupId;
			}
			set
			{
				this.ocoGroupId = value;
			}
		}

		public string ClientOrderId
		{
			get
			{
				return this.clientOrderId;
			}
			set
			{
				this.clientOrderId = value;
			}
		}

		public void UpdateSymbols()
		{
			// With no aoxo, both names become empty. A slash at index 3 is dropped from
			// TradingSymbol only, so "EUR/USD" gives "EURUSD" while "ABCD/E" stays as it is.
			this.InstrumentShortName = (aoxo != null) ? aoxo.ShortName : string.Empty;
			this.TradingSymbol = this.InstrumentShortName;
			if (this.TradingSymbol != null && this.TradingSymbol.Length > 3 && this.TradingSymbol[3] == '/')
			{
				this.TradingSymbol = this.TradingSymbol.Remove(3, 1);
			}
		}

		public double DisclosedQuantity
		{
			get
			{
				return this.disclosedQuantity;
			}
			private set
			{
				this.disclosedQuantity = value;
			}
		}

		/// <summary>
		/// baxu holds the message Quantity after ApplyOpenOrder; for example, 10 with 4 filled
		/// leaves 6.
		/// </summary>
		public double RemainingQuantity => baxu - this.SharesFilled;

		public string QuantityText
		{
			get
			{
				// When ListService.axxc is false, the quantity is scaled by aoxo.LotSize. For
				// example, baxu 2 with lot size 1000 gives the whole number 2000, printed by
				// NumberFormatter.wkg, while baxu 0.5 with lot size 3 gives 1.5, which goes to
				// LotLimits.FormatVolume. When axxc is true, baxu is formatted unscaled.
				if (!hv.AppContext.axjs.ListService.axxc)
				{
					double num = baxu * aoxo.LotSize;
					long num2 = (long)num;
					if (num == (double)num2)
					{
						NumberFormatter val = new NumberFormatter();
						return val.wkg(num2);
					}
					return LotLimits.FormatVolume(aoxo, num, false, this.aoxy);
				}
				return LotLimits.FormatVolume(aoxo, baxu, true, this.aoxy);
			}
		}

		public string PriceText => aoxo.formatPrice(baxv, true);

		public string StopLimitText => aoxo.formatPrice(this.StopLimit, true);

		public bool IsAutoTradeOrder
		{
			get
			{
				return this.isAutoTradeOrder;
			}
			private set
			{
				this.isAutoTradeOrder = value;
			}
		}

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

		public bool IsRealActive
		{
			get
			{
				return this.isRealActive;
			}
			private set
			{
				this.isRealActive = value;
			}
		}

		internal void ApplyNewPrice(double newPrice)
		{
			// Unchanged prices are ignored. Otherwise the price is stored and JAAB runs. For a
			// stop-loss order whose bound order is an OpenPosition, that position is then passed
			// to the order book's vzz.
			if (baxv != newPrice)
			{
				baxv = newPrice;
				this.JAAB();
				OrderPosition boundOrder = this.BoundOrder;
				if (aoxp != null && this.IsSLOrder)
				{
					OpenPosition item = boundOrder as OpenPosition;
					if (item != null)
					{
						((OrderBook)aoxp.axlz).vzz(item);
					}
				}
			}
		}

		/// <summary>
		/// Only the exact "-1" counts as unbound, so a null or empty id counts as bound here.
		/// </summary>
		protected bool HasBoundOrder => boundToOrderId != NoneMarker;

		public string CreatedByUser
		{
			get
			{
				return this.createdByUser;
			}
			set
			{
				this.createdByUser = value;
			}
		}

		public bool? IsAllowOtherTrading
		{
			get
			{
				return this.isAllowOtherTrading;
			}
			set
			{
				this.isAllowOtherTrading = value;
			}
		}

		private double stopLossPrice = double.NaN;

		private double stopLossLimitPrice = double.NaN;

		private double takeProfitPrice = double.NaN;

		private string remoteId = "";

		private Hashtable attributes = new Hashtable();

		private string boundToOrderId = "-1";

		public double ReferencePrice = double.NaN;

		private string createdByUser = "";

		/// <summary>
		/// Tradable and route ids come from instr, which also becomes aoxo. The creation time given
		/// to the base is DateTime.MinValue.
		/// </summary>
		public ProtectiveOrder(DataCache2 dataCache, QuoteCache quoteController, string orderNumber, int orderType, int buySell, double price, double amount, Account account, GAIB instr, string bindTo)
			: base(dataCache, quoteController, orderNumber, instr.TradableId, instr.RouteId, account, amount, price, buySell, DateTime.MinValue)
		{
			this.OrderType = orderType;
			this.aoxo = instr;
			this.BoundToOrderId = bindTo;
		}

		public ProtectiveOrder(DataCache2 dataCache, QuoteCache quoteController, string orderNumber, string tradableId, int type, double amount, double price, int operation, int validity, string bindTo, DateTime created, bool active, int routeId, Account acc)
			: base(dataCache, quoteController, orderNumber, tradableId, routeId, acc, amount, price, operation, created)
		{
			this.OrderType = type;
			this.TimeInForce = validity;
			this.boundToOrderId = bindTo;
			this.IsActive = active;
			// baxq is parsed into baxy, and a non-numeric value leaves 0. LAAB runs after all
			// fields are set.
			int.TryParse(baxq, out int val);
			baxy = val;
			this.LAAB();
		}

		/// <summary>
		/// Trades counts as live. Level1MainOnly counts as live only outside a main session period,
		/// including when there is no current period. Null, the default source and any other source
		/// do not.
		/// </summary>
		public static bool IsLivePriceSource(GAIB instrument)
		{
			if (instrument == null)
			{
				return false;
			}
			if (instrument.CurPriceSource == default(CurPriceSource))
			{
				return false;
			}
			if (instrument.CurPriceSource == CurPriceSource.Trades)
			{
				return true;
			}
			if (instrument.CurPriceSource == CurPriceSource.Level1MainOnly)
			{
				SessionPeriod currentSessionPeriod = instrument.Session.CurrentSessionPeriod;
				return currentSessionPeriod == null || !currentSessionPeriod.IsMain;
			}
			return false;
		}

		public override void newQuote(QuoteMessage mess)
		{
			bool flag = false;
			Quote1Message quote1Message = null;
			// For types 32 and 4, the instrument's last quote is used in place of the message when
			// one exists. Type 1 is read as the quote itself, and other types are ignored.
			if (mess.Type == 32 || mess.Type == 4)
			{
				quote1Message = aoxo.GetLastQuote(QuoteValid.Last);
				if (quote1Message != null)
				{
					flag = true;
				}
			}
			if (mess.Type == 1 || flag)
			{
				Quote1Message obj = (mess.Type == 1) ? ((Quote1Message)mess) : quote1Message;
				double lastPrice = aoxo.Level1.getLastPrice(baxr, true);
				// A NaN bid or ask is replaced by the last price; otherwise the spread-adjusted
				// side is used.
				double num = (!double.IsNaN(obj.Bid)) ? obj.BidSpread(baxr, aoxo, true) : lastPrice;
				double num2 = (!double.IsNaN(obj.Ask)) ? obj.AskSpread(baxr, aoxo, true) : lastPrice;
				// ReferencePrice takes the ask side when baxt is 10000 and the bid side otherwise,
				// falling back to the last price if that side is NaN.
				this.ReferencePrice = ((baxt == 10000) ? num2 : num);
				if (double.IsNaN(this.ReferencePrice))
				{
					this.ReferencePrice = lastPrice;
				}
				// For non-live sources, AwAB takes the opposite side, and HasPrice is set even if
				// the result is still NaN after the last-price fallback. Live sources use the last
				// price and set HasPrice only when it is a number.
				if (!IsLivePriceSource(aoxo))
				{
					this.AwAB = ((baxt == 10000) ? num : num2);
					this.HasPrice = true;
					if (double.IsNaN(this.AwAB))
					{
						this.AwAB = lastPrice;
					}
				}
				else if (!double.IsNaN(lastPrice))
				{
					this.AwAB = lastPrice;
					this.HasPrice = true;
				}
				// baxv ratchets one way. With baxt 10000, ReferencePrice 100 and offset 2, a baxv
				// of 105 drops to 102 and Recalculated fires. A later ReferencePrice of 104 gives
				// 106, which is not lower, so 102 stays. Otherwise the candidate is ReferencePrice
				// minus the offset and must be higher. A baxv of 0 takes any nonzero candidate.
				// This runs only with aoxp.uvq, type 10034, IsRealActive, and a bound order or
				// position.
				if (aoxp.uvq && this.OrderType == 10034 && this.IsRealActive && (this.boundToOrderId != NoneMarker || this.PositionId != NoneMarker))
				{
					if (baxt == 10000)
					{
						double num3 = this.ReferencePrice + this.TrailingOffset;
						if (num3 < baxv || (baxv == 0.0 && num3 != 0.0))
						{
							baxv = num3;
							this.RaiseRecalculated();
						}
					}
					else
					{
						double num4 = this.ReferencePrice - this.TrailingOffset;
						if (num4 > baxv || (baxv == 0.0 && num4 != 0.0))
						{
							baxv = num4;
							this.RaiseRecalculated();
						}
					}
				}
				// JAAB runs after every accepted quote, whether or not baxv moved.
				this.JAAB();
			}
		}

		public double SyncQuotePrices()
		{
			// Unlike newQuote, this copies the raw Ask and Bid with no spread adjustment or NaN
			// fallback. With no last quote, nothing changes.
			Quote1Message lastQuote = aoxo.LastQuote;
			if (lastQuote == null)
			{
				return 0.0;
			}
			if (baxt == 10000)
			{
				this.AwAB = lastQuote.Ask;
				this.ReferencePrice = lastQuote.Bid;
			}
			else
			{
				this.AwAB = lastQuote.Bid;
				this.ReferencePrice = lastQuote.Ask;
			}
			return 0.0;
		}

		public virtual bool IsSLOrder
		{
			get
			{
				// An active order returns false. Otherwise types 10073, 10072, 10034 and 10033
				// qualify only when PositionId resolves through BoundStopOrder.
				if (this.IsActive)
				{
					return false;
				}
				if (this.OrderType != 10073 && this.OrderType != 10072 && this.OrderType != 10034 && this.OrderType != 10033)
				{
					return false;
				}
				return this.BoundStopOrder != null;
			}
		}

		public virtual bool IsTPOrder
		{
			get
			{
				// Follows the same rule as IsSLOrder, using the types accepted by
				// OrderStatusMapper.IQUB plus 10071.
				if (this.IsActive)
				{
					return false;
				}
				if (!OrderStatusMapper.IQUB(this.OrderType) && this.OrderType != 10071)
				{
					return false;
				}
				return this.BoundStopOrder != null;
			}
		}

		public bool IsProtective => this.IsSLOrder || this.IsTPOrder;

		public List<ProtectiveOrder> FindLinkedOrders()
		{
			// Returns an empty list for a protective order. For others, the axns order list is
			// filtered to entries whose BoundToOrderId equals this order's baxq.
			if (IsProtective)
			{
				return new List<ProtectiveOrder>();
			}
			return hv.AppContext.axjs.ugo.axns.__n47b493a3485351352c4fcd59(true).Where(this.IsBoundToThis).ToList();
		}

		public OrderPosition BoundOrder
		{
			get
			{
				// The first axlz lookup is tried, then the second if it returns null. The result
				// is null when both miss.
				OrderPosition order = aoxp.axlz.__n70f21296bb2a3bd0ac3925e8(boundToOrderId);
				if (order == null)
				{
					order = aoxp.axlz.__ne4d597b6da9e937c9f868d23(boundToOrderId);
				}
				return order;
			}
		}

		public OpenPosition BoundStopOrder
		{
			get
			{
				// The "-1" marker returns null without a lookup.
				if (this.PositionId == NoneMarker)
				{
					return null;
				}
				return aoxp.axlz.__n2744e0205743c98c624e0beb(this.PositionId);
			}
		}

		public static string BuildStopId(string orderNumber, bool isStop)
		{
			// For example, order "123" gives "123-SL" for a stop and "123-TP" otherwise;
			// TryParseStopId reverses this.
			return string.Format("{0}-{1}", orderNumber, isStop ? "SL" : "TP");
		}

		public static bool TryParseStopId(string orderId, out string boundOrderId, out bool isStop)
		{
			// "123-SL" yields "123", with isStop true and a true result. "123" yields itself, with
			// isStop false and a false result.
			if (orderId.EndsWith("-SL") || orderId.EndsWith("-TP"))
			{
				boundOrderId = orderId.Remove(orderId.Length - 3);
				isStop = orderId.EndsWith("-SL");
				return true;
			}
			boundOrderId = orderId;
			isStop = false;
			return false;
		}

		public DateTime LastUpdateTime
		{
			get
			{
				return this.lastUpdateTime;
			}
			set
			{
				this.lastUpdateTime = value;
			}
		}

		public double TrailingOffset
		{
			get
			{
				return this.trailingOffset;
			}
			set
			{
				this.trailingOffset = value;
			}
		}

		public string ExternalId
		{
			get
			{
				return this.externalId;
			}
			set
			{
				this.externalId = value;
			}
		}

		public int? ExternalStatus
		{
			get
			{
				return this.externalStatus;
			}
			set
			{
				this.externalStatus = value;
			}
		}

		public bool? IsActivated
		{
			get
			{
				return this.isActivated;
			}
			set
			{
				this.isActivated = value;
			}
		}

		public double AverageFilledPrice
		{
			get
			{
				return this.averageFilledPrice;
			}
			internal set
			{
				this.averageFilledPrice = value;
			}
		}

		public OrderExecutionType? ExecutionType
		{
			get
			{
				return this.executionType;
			}
			internal set
			{
				this.executionType = value;
			}
		}

		internal void ApplyOpenOrder(OpenOrderMessage message)
		{
			baxu = message.Quantity;
			this.BoundToOrderId = message.BoundToOrderId;
			this.OcoGroupId = message.OCOGroupID;
			this.TimeInForce = message.TimeInForce;
			baxv = message.Price;
			this.OrderType = message.OrderType;
			baya = message.UTCDateTime;
			baxr = aoxp.axlq.mgwB(message.Account);
			bayj = message.Comment;
			this.IsAutoTradeOrder = message.AutoTradeOrder;
			this.SharesFilled = message.SharesFilled;
			this.FgAB = message.StopLossLimit;
			this.GQAB = message.TakeProfitLimit;
			this.ExpireTime = message.ExpireTime;
			this.TrailingOffset = message.TrStopOffset;
			this.CQAB = message.InitMargin;
			this.DisclosedQuantity = message.DisClosedQuantity;
			this.ExternalId = message.ExternalId;
			this.ExternalStatus = message.ExternalStatus;
			this.IsActivated = message.IsActivated;
			bayd = message.OrderGroupId;
			this.CreatedByUser = message.OrderCreatedByUser;
			this.IsRealActive = message.RealActive;
			this.ClientOrderId = message.ClientOrderId;
			// An order naming a position, for example "P1", gets NaN stop-loss, limit and
			// take-profit prices and default types, so HasSL and HasTP read false. A null, empty
			// or "-1" id takes the message values.
			if (!string.IsNullOrEmpty(message.PositionId) && !(message.PositionId == NoneMarker))
			{
				this.takeProfitPrice = double.NaN;
				this.stopLossPrice = double.NaN;
				this.stopLossLimitPrice = double.NaN;
				this.takeProfitPriceType = default(PriceType);
				this.stopLossPriceType = default(PriceType);
			}
			else
			{
				this.takeProfitPrice = message.TakeProfitPriceValue;
				this.stopLossPrice = message.StopLossPriceValue;
				this.stopLossLimitPrice = message.StopLossLimitPriceValue;
				this.takeProfitPriceType = message.TakeProfitPriceType;
				this.stopLossPriceType = message.StopLossPriceType;
			}
			this.AverageFilledPrice = message.AverageFilledPrice;
			this.RemoteId = message.RemoteID;
			this.PositionId = message.PositionId;
			this.StopLimit = message.StopLimit;
			this.LastUpdateTime = message.LastUpdateTime;
			// Status changes only when the message carries one. StatusChanged handlers then see
			// the fields assigned above but not those assigned below.
			if (message.OrderStatus.HasValue)
			{
				this.Status = message.OrderStatus.Value;
			}
			this.aoxy = message.ProductType;
			this.ExecutionType = message.ExecutionType;
			this.SlTpTriggerPrice = message.SLTPTriggerPrice;
			this.SlTriggerPrice = message.SLTriggerPrice;
			this.TpTriggerPrice = message.TPTriggerPrice;
			baym = message.Leverage;
			bayl = message.StrategyId;
			this.CareComment = message.CareComment;
			this.IsAllowOtherTrading = message.IsAllowOTHTrading;
			// JAAB runs last, after every field from the message is in place.
			this.JAAB();
		}

		internal string GetDisplayComment()
		{
			// Order type 10077 shows CareComment and other types show bayj; null becomes an empty
			// string.
			string text = (this.OrderType == 10077) ? this.CareComment : bayj;
			if (text == null)
			{
				text = string.Empty;
			}
			return text;
		}

		private bool IsBoundToThis(ProtectiveOrder order)
		{
			// Plain string equality between the other order's BoundToOrderId and this order's
			// baxq.
			return order.BoundToOrderId == baxq;
		}
	}
}
