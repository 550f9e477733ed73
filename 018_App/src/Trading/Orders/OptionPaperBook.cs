/*
 * Keeps a book of paper orders and protective orders for one underlier, option series and account,
 * and keeps it in step with the session's trade manager and an option trader. Setting Underlier or
 * TradingAccount rebuilds both lists from the manager's positions and orders. After that, the
 * constructor's event subscriptions add or remove single positions and orders, each filtered by
 * IsRelevant. Quotes and parameter changes from the option trader are passed on to the matching
 * papers, which report back through RaisePaperUpdated and RaisePaperChanged. SubmitPapers sends
 * the ready unopened papers as one order entry submission, and Dispose unhooks every subscription
 * the constructor made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using at;
using bq;
using ef;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace Trading.Orders
{
    using OptionTrader = PricingLibrary.OptionTrader;
    using OpenPosition = OrderTypes.Position2;
    using ProtectiveOrder = OrderTypes.ProtectiveOrder;
    using OrderPosition = OrderTypes.PositionBase;
    using OrderHub = TradeHistory.TradingDataManager;
    using OrderEventHandler = TradeHistory.OrderEventHandler;
    using ChangeHandler = AdvancedControls.RefreshHandler;
    using ExpirySeries = OrderTypes.ExpiryDate;
    using OrderRequest = HistoryRequests2.OrderTriggerState;
    using OrderEntry = OrderTypes.OrderTicket;
    using MarketDataSource = TradeHistory.QuoteCache;
    using PlacedFrom = Charting.ActiveTradeManager.PlacedFrom;
    public partial class OptionPaperBook : IDisposable
	{
		/// <summary>
		/// Builds a new list on each read. A paper counts as active when it is tied to a position,
		/// when its instrument is the underlier or the option series, or when its forward base is
		/// the option series. Papers left from another underlier or series stay in the backing list
		/// but are hidden here.
		/// </summary>
		public List<PaperOrder> ActivePapers
		{
			get
			{
				List<PaperOrder> list = new List<PaperOrder>();
				for (int i = 0; i < papers.Count; i++)
				{
					if (papers[i].Position != null || papers[i].Instrument == this.underlier || papers[i].Instrument == this.OptionSeries || papers[i].ForwardBaseInstrument == this.OptionSeries)
					{
						list.Add(papers[i]);
					}
				}
				return list;
			}
		}

		/// <summary>
		/// Subset of ActivePapers with Analyze set and an instrument; each read rescans the whole
		/// backing list through ActivePapers.
		/// </summary>
		public List<PaperOrder> AnalyzablePapers
		{
			get
			{
				List<PaperOrder> list = new List<PaperOrder>();
				foreach (PaperOrder paper in ActivePapers)
				{
					if (paper.Analyze && paper.Instrument != null)
					{
						list.Add(paper);
					}
				}
				return list;
			}
		}

		/// <summary>
		/// True when no paper passes the ActivePapers filter, even if hidden papers remain in the
		/// backing list.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				List<PaperOrder> activePapers = this.ActivePapers;
				return activePapers == null || activePapers.Count == 0;
			}
		}

		public List<ProtectiveOrder> Orders
		{
			get
			{
				// Returns the live backing list, not a copy, so callers see later additions and
				// removals made by the handlers and ReloadOrders.
				return this.orders;
			}
		}

		public Trading.Orders.IInstrument Underlier
		{
			get
			{
				return this.underlier;
			}
			set
			{
				// Changing the underlier discards every paper, manual ones included, because
				// ReloadPapers gets accountChange false; orders are then reloaded for the new
				// context.
				this.underlier = value;
				this.ReloadPapers(false);
				this.ReloadOrders();
			}
		}

		public com.TalnoNor.Trading.cache.Account TradingAccount
		{
			get
			{
				return this.account;
			}
			set
			{
				// With accountChange true only position-backed papers are dropped, so manual
				// papers without a position survive an account switch.
				this.account = value;
				this.ReloadPapers(true);
				this.ReloadOrders();
			}
		}

		public event ChangeHandler Refreshed;

		public event PaperHandler PaperAdded;

		public event PaperHandler PaperRemoved;

		public event PaperQuoteHandler PaperUpdated;

		public event PaperHandler PaperChanged;

		public event ChangeHandler OrdersReloaded;

		public event Action<DataCache2, OpenPosition> StopLossSet;

		public event Action<DataCache2, OpenPosition> TakeProfitSet;

		public event Action<DataCache2, ProtectiveOrder> OrderTracked;

		public event Action<DataCache2, OpenPosition> PositionOpened;

		public event Action<DataCache2, OpenPosition> PositionClosed;

		public event OrderEventHandler OrderCancelled;

		/// <summary>
		/// Papers and orders stay empty until Underlier or TradingAccount is set, and IsRelevant
		/// rejects every event while the underlier or OptionSeries is null. The manager is read
		/// from UserSession.Current again in Dispose, so it must be the same session then for these
		/// handlers to come off.
		/// </summary>
		public OptionPaperBook(OptionTrader optionTrader)
		{
			this.optionTrader = optionTrader;
			this.optionTrader.Quote1Received += this.OnQuote1Received;
			this.optionTrader.Quote3Received += this.OnQuote3Received;
			this.optionTrader.PaperStateChanged += this.OnPaperStateChanged;
			this.optionTrader.ParametersChanged += this.OnParametersChanged;
			global::Charting.UserSession.Current.Manager.PositionAdded += this.HandleNewPosition;
			global::Charting.UserSession.Current.Manager.PositionLoaded += this.HandleNewPosition;
			global::Charting.UserSession.Current.Manager.PositionFilled += this.HandleNewPosition;
			global::Charting.UserSession.Current.Manager.PositionRestored += this.HandleNewPosition;
			global::Charting.UserSession.Current.Manager.PositionRemoved += this.HandlePositionRemoved;
			global::Charting.UserSession.Current.Manager.PositionDeleted += this.HandlePositionRemoved;
			global::Charting.UserSession.Current.Manager.StopLossChanged += this.HandleStopLossSet;
			global::Charting.UserSession.Current.Manager.TakeProfitChanged += this.HandleTakeProfitSet;
			global::Charting.UserSession.Current.Manager.PositionOpened += this.HandlePositionOpened;
			global::Charting.UserSession.Current.Manager.PositionClosed += this.HandlePositionClosed;
			global::Charting.UserSession.Current.Manager.OrderPlaced += this.HandleOrderPlaced;
			global::Charting.UserSession.Current.Manager.OrderCancelled += this.HandleOrderCancelled;
		}

		private void OnParametersChanged()
		{
			this.UpdateAllGreeks();
		}

		private void UpdateAllGreeks()
		{
			for (int i = 0; i < this.papers.Count; i++)
			{
				this.papers[i].UpdateGreeks();
			}
		}

		private void OnPaperStateChanged(PaperState style)
		{
			// Only papers backed by a position are refreshed when the paper state changes.
			for (int i = 0; i < this.papers.Count; i++)
			{
				if (this.papers[i].Position != null)
				{
					this.papers[i].ApplyChanges(true, false, false);
				}
			}
		}

		private void OnQuote1Received(Quote1Message quote)
		{
			this.OnQuote(quote);
		}

		private void OnQuote3Received(Quote3Message q3m)
		{
			this.OnQuote(q3m);
		}

		/// <summary>
		/// Both quote types end here. A paper is refreshed only when the quote's tradable id and
		/// quote route id both match its forward base instrument, so papers outside ActivePapers
		/// never get quote updates.
		/// </summary>
		private void OnQuote(QuoteMessage qm)
		{
			if (qm == null)
			{
				return;
			}
			foreach (PaperOrder paper in this.ActivePapers)
			{
				if (qm.TradableId == paper.ForwardBaseInstrument.TradableId && qm.QuoteRouteId == paper.ForwardBaseInstrument.QuoteRouteId)
				{
					paper.ApplyChanges(true, true, false);
				}
			}
		}

		public void Dispose()
		{
			if (this.optionTrader != null)
			{
				this.optionTrader.Quote1Received -= this.OnQuote1Received;
				this.optionTrader.Quote3Received -= this.OnQuote3Received;
				this.optionTrader.PaperStateChanged -= this.OnPaperStateChanged;
				this.optionTrader.ParametersChanged -= this.OnParametersChanged;
				// Clearing the reference means a second Dispose skips this block.
				this.optionTrader = null;
			}
			foreach (PaperOrder paper in this.papers)
			{
				paper.Dispose();
			}
			this.underlier = null;
			this.OptionSeries = null;
			this.account = null;
			global::Charting.UserSession.Current.Manager.PositionAdded -= this.HandleNewPosition;
			global::Charting.UserSession.Current.Manager.PositionLoaded -= this.HandleNewPosition;
			global::Charting.UserSession.Current.Manager.PositionFilled -= this.HandleNewPosition;
			global::Charting.UserSession.Current.Manager.PositionRestored -= this.HandleNewPosition;
			global::Charting.UserSession.Current.Manager.PositionRemoved -= this.HandlePositionRemoved;
			global::Charting.UserSession.Current.Manager.PositionDeleted -= this.HandlePositionRemoved;
			global::Charting.UserSession.Current.Manager.StopLossChanged -= this.HandleStopLossSet;
			global::Charting.UserSession.Current.Manager.TakeProfitChanged -= this.HandleTakeProfitSet;
			global::Charting.UserSession.Current.Manager.PositionOpened -= this.HandlePositionOpened;
			global::Charting.UserSession.Current.Manager.PositionClosed -= this.HandlePositionClosed;
			global::Charting.UserSession.Current.Manager.OrderPlaced -= this.HandleOrderPlaced;
			global::Charting.UserSession.Current.Manager.OrderCancelled -= this.HandleOrderCancelled;
		}

		protected void HandleNewPosition(DataCache2 sender, OpenPosition position)
		{
			if (!this.IsRelevant(position))
			{
				return;
			}
			// Added, loaded, filled and restored events all come here, so a position that already
			// has a paper is ignored. AddPosition may still skip it when it has a super position.
			if (this.papers.FindIndex((PaperOrder m) => m.Position == position) != -1)
			{
				return;
			}
			this.AddPosition(position);
		}

		/// <summary>
		/// Serves both the removed and deleted events. A position without a paper is ignored;
		/// otherwise its paper is removed, announced and disposed.
		/// </summary>
		protected void HandlePositionRemoved(DataCache2 sender, OpenPosition position)
		{
			if (!this.IsRelevant(position))
			{
				return;
			}
			int num = this.papers.FindIndex((PaperOrder m) => m.Position == position);
			if (num == -1)
			{
				return;
			}
			this.RemovePaper(this.papers[num]);
		}

		private void HandleOrderPlaced(DataCache2 sender, ProtectiveOrder order)
		{
			if (!this.IsRelevant(order))
			{
				return;
			}
			// Only active orders are tracked. The duplicate check compares references, and
			// OrderTracked fires even when the order was already in the list.
			if (!order.IsActive)
			{
				return;
			}
			if (this.orders.FindIndex((ProtectiveOrder m) => m == order) == -1)
			{
				this.orders.Add(order);
			}
			if (this.OrderTracked != null)
			{
				this.OrderTracked(sender, order);
			}
		}

		private void HandleTakeProfitSet(DataCache2 sender, OpenPosition position)
		{
			// Keeps the position's take profit only if it is relevant and flagged as a take
			// profit. The event passes the position, not the order.
			ProtectiveOrder takeProfit = position.TakeProfitOrder;
			if (takeProfit == null)
			{
				return;
			}
			if (!this.IsRelevant(takeProfit))
			{
				return;
			}
			if (!takeProfit.IsTPOrder)
			{
				return;
			}
			if (this.orders.FindIndex((ProtectiveOrder m) => m == takeProfit) == -1)
			{
				this.orders.Add(takeProfit);
			}
			if (this.TakeProfitSet != null)
			{
				this.TakeProfitSet(sender, position);
			}
		}

		private void HandleStopLossSet(DataCache2 sender, OpenPosition position)
		{
			// Same steps as HandleTakeProfitSet, applied to the stop loss order and its flag.
			ProtectiveOrder stopLoss = position.StopLossOrder;
			if (stopLoss == null)
			{
				return;
			}
			if (!this.IsRelevant(stopLoss))
			{
				return;
			}
			if (!stopLoss.IsSLOrder)
			{
				return;
			}
			if (this.orders.FindIndex((ProtectiveOrder m) => m == stopLoss) == -1)
			{
				this.orders.Add(stopLoss);
			}
			if (this.StopLossSet != null)
			{
				this.StopLossSet(sender, position);
			}
		}

		private void HandleOrderCancelled(DataCache2 sender, ProtectiveOrder order)
		{
			if (!this.IsRelevant(order))
			{
				return;
			}
			// OrderCancelled is raised for every relevant order, whether or not it was tracked.
			int num = this.orders.FindIndex((ProtectiveOrder m) => m == order);
			if (num != -1)
			{
				this.orders.RemoveAt(num);
			}
			if (this.OrderCancelled != null)
			{
				this.OrderCancelled(sender, order);
			}
		}

		/// <summary>
		/// Only forwards the event. Papers are removed by HandlePositionRemoved, not here.
		/// </summary>
		private void HandlePositionClosed(DataCache2 sender, OpenPosition position)
		{
			if (!this.IsRelevant(position))
			{
				return;
			}
			if (this.PositionClosed != null)
			{
				this.PositionClosed(sender, position);
			}
		}

		private void HandlePositionOpened(DataCache2 sender, OpenPosition position)
		{
			if (!this.IsRelevant(position))
			{
				return;
			}
			if (this.PositionOpened != null)
			{
				this.PositionOpened(sender, position);
			}
		}

		/// <summary>
		/// Rebuilds orders in two passes. Orders on the underlier, searched by account, are kept
		/// only when their expiry day, month and year and their series group match one of the
		/// series' expiry dates. Orders on the option series, searched by tradable id, are then
		/// added without that filter. Of both sets, only orders that are active or are stop loss or
		/// take profit orders are stored.
		/// </summary>
		private void ReloadOrders()
		{
			lock (this.orders)
			{
				this.orders.Clear();
				// Returning here leaves orders empty and raises no OrdersReloaded.
				if (this.underlier == null || this.OptionSeries == null)
				{
					return;
				}
				List<ExpirySeries> list = new List<ExpirySeries>();
				list = (this.underlier as CachedInstrument).GetExpDates(this.OptionSeries);
				ArrayList arrayList = new ArrayList();
				foreach (ProtectiveOrder order in global::Charting.UserSession.Current.Manager.GetOrders(this.underlier, this.account, null, true, TradeHistory.PositionSearchMode.ByAccount))
				{
					foreach (ExpirySeries expiry in list)
					{
						if (order.ExpiryMonth == expiry.Date.Month && order.ExpiryDay == expiry.Date.Day && order.ExpiryYear == expiry.Date.Year && order.Contract.SeriesGroupName == expiry.SeriesGroupName)
						{
							arrayList.Add(order);
						}
					}
				}
				arrayList.AddRange(global::Charting.UserSession.Current.Manager.GetOrders(this.OptionSeries, this.account, null, true, TradeHistory.PositionSearchMode.ByTradableId));
				for (int i = 0; i < arrayList.Count; i++)
				{
					if (((ProtectiveOrder)arrayList[i]).IsActive || ((ProtectiveOrder)arrayList[i]).IsSLOrder || ((ProtectiveOrder)arrayList[i]).IsTPOrder)
					{
						this.orders.Add((ProtectiveOrder)arrayList[i]);
					}
				}
				if (this.OrdersReloaded != null)
				{
					this.OrdersReloaded();
				}
			}
		}

		/// <summary>
		/// First strips papers: position-backed ones always, and unopened ones unless the call
		/// comes from an account change. RemoveAt(i--) puts the index back so the element that
		/// moves into slot i is not skipped.
		/// </summary>
		private void ReloadPapers(bool accountChange = false)
		{
			lock (this.papers)
			{
				for (int i = 0; i < this.papers.Count; i++)
				{
					if (this.papers[i].Position != null)
					{
						this.papers[i].Dispose();
						this.papers.RemoveAt(i--);
					}
					else if (!accountChange)
					{
						this.papers[i].Dispose();
						this.papers.RemoveAt(i--);
					}
				}
				// With no underlier or series only the surviving papers remain, but listeners are
				// still told and the greeks are refreshed.
				if (this.underlier == null || this.OptionSeries == null)
				{
					if (this.Refreshed != null)
					{
						this.Refreshed();
					}
					this.UpdateAllGreeks();
				}
				else
				{
					List<ExpirySeries> list = (this.underlier as CachedInstrument)?.GetExpDates(this.OptionSeries) ?? new List<ExpirySeries>();
					OrderHub hub = global::Charting.UserSession.Current.Manager;
					// Collects positions from three sources. The first is open and pending
					// positions on the underlier whose contract's forward base is the series and
					// whose expiry and series group match a series expiry date. The others are
					// open positions and pending positions held directly on the series.
					List<OpenPosition> list2 = (from pos in (from pos in hub.GetOpenPositions(this.underlier, this.account).Concat(hub.GetPendingPositions(this.underlier, this.account)).ToList()
					where this.IsForwardOfSeries(pos)
					select pos).ToList()
					where list.Any(delegate(ExpirySeries exp)
					{
						if (pos.ExpiryMonth == exp.Date.Month && pos.ExpiryDay == exp.Date.Day && pos.ExpiryYear == exp.Date.Year)
						{
							return pos.Contract.SeriesGroupName == exp.SeriesGroupName;
						}
						return false;
					})
					select pos).ToList<OpenPosition>();
					list2.AddRange(from pos in hub.GetOpenPositions(this.OptionSeries, this.account)
					where this.IsOpenOfSeries(pos)
					select pos);
					list2.AddRange(from pos in hub.GetPendingPositions(this.OptionSeries, this.account)
					where this.IsPendingOfSeries(pos)
					select pos);
					// These papers go straight into the list without AddPaper, so no PaperAdded
					// fires for them and Refreshed is the only signal. CreatePaper does not check
					// HasSuperPosition the way AddPosition does.
					this.papers.AddRange(from pos in list2
					select this.CreatePaper(pos));
					if (this.Refreshed != null)
					{
						this.Refreshed();
					}
					this.UpdateAllGreeks();
				}
			}
		}

		public void AddPosition(OpenPosition pos)
		{
			// A position that belongs to a super position gets no paper of its own.
			if (pos.HasSuperPosition)
			{
				return;
			}
			this.AddPaper(new PaperOrder(pos, this, this.OptionSeries, this.optionTrader));
		}

		public void RemovePosition(OpenPosition position)
		{
			int num = this.papers.FindIndex((PaperOrder m) => m.Position == position);
			if (num == -1)
			{
				return;
			}
			this.RemovePaper(this.papers[num]);
		}

		public void AddPaper(PaperOrder paper)
		{
			lock (this.papers)
			{
				this.papers.Add(paper);
				// PositionCache is set under the lock, so the paper points back at this book
				// before PaperAdded fires.
				paper.PositionCache = this;
			}
			if (this.PaperAdded != null)
			{
				this.PaperAdded(paper);
			}
		}

		public void RemovePaper(PaperOrder paper)
		{
			lock (this.papers)
			{
				this.papers.Remove(paper);
			}
			// Listeners get PaperRemoved before the paper is disposed, so they can still read it.
			if (this.PaperRemoved != null)
			{
				this.PaperRemoved(paper);
			}
			if (paper != null)
			{
				paper.Dispose();
			}
		}

		public void RaisePaperUpdated(PaperOrder paper, bool byQuote = false)
		{
			// byQuote is passed to listeners unchanged.
			if (this.PaperUpdated == null)
			{
				return;
			}
			this.PaperUpdated(paper, byQuote);
		}

		public void RaisePaperChanged(PaperOrder paper)
		{
			if (this.PaperChanged == null)
			{
				return;
			}
			this.PaperChanged(paper);
		}

		/// <summary>
		/// One order entry is reused for every ready paper without a position. Each paper's fields
		/// are copied in, PrepareRequest checks them, and PrepareOrders queues the result under the
		/// shared parameters. One Submit then sends everything. Only papers that passed
		/// PrepareRequest are removed, and only if Submit returns true. An exception while filling
		/// a paper is logged and the loop moves on.
		/// </summary>
		public void SubmitPapers(OrderEntry orderEntryBase, Trading.Orders.IInstrument fakeOption)
		{
			List<PaperOrder> list = new List<PaperOrder>();
			OrderEntry.SubmitParameters parameters = new OrderEntry.SubmitParameters
			{
				HasMultipleAccounts = true
			};
			foreach (PaperOrder paper in this.ActivePapers)
			{
				if (paper.Position == null && paper.IsReady)
				{
					orderEntryBase.Instrument = paper.RealInstrument;
					// Without an account the method returns at the first ready paper, so Submit is
					// never reached.
					if (this.account == null || orderEntryBase == null)
					{
						return;
					}
					try
					{
						orderEntryBase.Quantity = paper.Amount;
						orderEntryBase.CashQuantity = paper.CashQuantity;
						orderEntryBase.Side = paper.BuySell;
						orderEntryBase.AccountName = this.account.AccountLogin;
						orderEntryBase.GroupName = orderEntryBase.AccountName;
						orderEntryBase.OrderType = paper.OrderType;
						Quote1Message quote1Message = null;
						// The order type code decides which price fields are set; any code not
						// listed copies both price and stop price from the paper.
						switch (orderEntryBase.OrderType)
						{
						case 10031:
						{
							// For this code the price comes from the fake option's quote cache:
							// the ask when Side is 10000, otherwise the bid, and 0 when no last
							// quote exists. Without such a cache, Price keeps its previous value.
							MarketDataSource dataSource = ((fakeOption != null) ? fakeOption.DataCache : null)?.QuoteController as MarketDataSource;
							if (dataSource != null)
							{
								quote1Message = dataSource.GetLastQuote(paper.RealInstrument?.InstrumentDescription);
								orderEntryBase.Price = ((quote1Message != null) ? ((orderEntryBase.Side == 10000) ? quote1Message.Ask : quote1Message.Bid) : 0.0);
							}
							break;
						}
						case 10034:
							// The paper price is shifted by ticks for the paper's instrument,
							// account and side.
							orderEntryBase.Price = (double)Utils.OffsetPriceByTicks(paper.Instrument, paper.Account, paper.BuySell, (decimal)paper.Price, false);
							break;
						case 10073:
							// Only the stop price is set, so Price keeps whatever the entry
							// already held.
							orderEntryBase.StopPrice = paper.Price;
							break;
						case 10030:
						case 10077:
							orderEntryBase.Price = paper.Price;
							// NaN clears the stop price for these two codes.
							orderEntryBase.StopPrice = double.NaN;
							break;
						default:
							orderEntryBase.Price = paper.Price;
							orderEntryBase.StopPrice = paper.StopPrice;
							break;
						}
						orderEntryBase.TimeInForce = paper.TIF;
						orderEntryBase.ExpireDate = paper.GtdExpireTime;
						orderEntryBase.Spread = paper.StrikePrice;
						orderEntryBase.ProductType = paper.ProductType;
						orderEntryBase.BracketSettings = paper.SlTpSettings;
						orderEntryBase.Modifier = paper.ModifiedOrder;
						// For this order type the paper's minimum date travels in ClientNumber as
						// UTC ticks; every other type sends 0.
						if (paper.OrderType == 10070)
						{
							orderEntryBase.ClientNumber = paper.MinimumDate.ToUniversalTime().Ticks;
						}
						else
						{
							orderEntryBase.ClientNumber = 0L;
						}
						orderEntryBase.ExtraFlag = paper.IsAllowOTHTrading;
						if (orderEntryBase.PrepareRequest(Charting.AppContext.Instance.GetSettings(), true))
						{
							list.Add(paper);
							// Origin is set only after the request passes, just before the orders
							// are prepared.
							orderEntryBase.Origin = PlacedFrom.OPTION_MASTER;
							orderEntryBase.PrepareOrders(parameters, null, null);
						}
					}
					catch (Exception ex)
					{
						Utils.LogException(ex);
					}
				}
			}
			if (orderEntryBase.Submit(parameters, true))
			{
				foreach (PaperOrder paper in list)
				{
					this.RemovePaper(paper);
				}
			}
		}

		/// <summary>
		/// Removes only active papers without a position; hidden papers and position-backed ones
		/// stay.
		/// </summary>
		public void ClearUnopenedPapers()
		{
			List<PaperOrder> list = new List<PaperOrder>();
			foreach (PaperOrder paper in this.ActivePapers)
			{
				if (paper.Position == null)
				{
					list.Add(paper);
				}
			}
			foreach (PaperOrder paper in list)
			{
				this.RemovePaper(paper);
			}
		}

		public void AddManualPaper(Trading.Orders.IInstrument underlier, int orderType, double price, double stopPrice, int tif, int operation, double amount, DateTime expireTime, DateTime manualDateLocalTime, com.TalnoNor.Trading.cache.ProductType productType, OrderRequest sltpHolder = null, short? leverage = null, double? cashQty = null, bool? isAllowOTHTrading = null)
		{
			try
			{
				// The underlier is passed both as the instrument and as the second argument, and
				// its ExpDateReal serves as expiry. AddPaper sets PositionCache again after the
				// initializer has set it.
				PaperOrder paper = new PaperOrder(underlier, underlier, -1, orderType, string.Empty, 0.0, price, stopPrice, tif, operation, amount, underlier.ExpDateReal, expireTime, this.optionTrader, false, leverage, cashQty, sltpHolder)
				{
					MinimumDate = manualDateLocalTime,
					ProductType = productType,
					IsAllowOTHTrading = isAllowOTHTrading,
					PositionCache = this
				};
				this.AddPaper(paper);
				// ApplyChanges runs only after the paper is in the list and PaperAdded has fired.
				// Failures are logged, not thrown.
				paper.ApplyChanges(true, false, false);
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Requires both series and underlier. The item must be on the series, on an instrument
		/// whose forward base is the series, or on one whose SourceName equals the underlier's
		/// ShortName. It must also belong to the current account.
		/// </summary>
		private bool IsRelevant(OrderPosition ordOrPos)
		{
			return this.OptionSeries != null && this.underlier != null && (ordOrPos.Instrument == this.OptionSeries || ordOrPos.Instrument.ForwardBaseInstrument == this.OptionSeries || ordOrPos.Instrument.SourceName == this.underlier.ShortName) && ordOrPos.Account == this.account;
		}

		private bool IsForwardOfSeries(OpenPosition pos)
		{
			return pos.Contract.ForwardBaseInstrument == this.OptionSeries;
		}

		/// <summary>
		/// Same test as IsPendingOfSeries; open and pending positions differ only in which hub
		/// query feeds them.
		/// </summary>
		private bool IsOpenOfSeries(OpenPosition i)
		{
			return i.Contract == this.OptionSeries;
		}

		private bool IsPendingOfSeries(OpenPosition i)
		{
			return i.Contract == this.OptionSeries;
		}

		private PaperOrder CreatePaper(OpenPosition pos)
		{
			return new PaperOrder(pos, this, this.OptionSeries, this.optionTrader);
		}

		/// <summary>
		/// Backing field for Underlier; writing the field directly triggers no reload.
		/// </summary>
		private Trading.Orders.IInstrument underlier;

		/// <summary>
		/// A public field, so assigning it reloads nothing; the next Underlier or TradingAccount
		/// set picks it up.
		/// </summary>
		public Trading.Orders.IInstrument OptionSeries;

		private com.TalnoNor.Trading.cache.Account account;

		private OptionTrader optionTrader;

		/// <summary>
		/// Locked by ReloadPapers, AddPaper and RemovePaper while they change it.
		/// </summary>
		private List<PaperOrder> papers = new List<PaperOrder>();

		/// <summary>
		/// Locked during ReloadOrders while it is cleared and refilled.
		/// </summary>
		private List<ProtectiveOrder> orders = new List<ProtectiveOrder>();
    }
}
