/*
 * Emulates a trading server in memory. Quotes arrive through ProcessQuote, which updates a quote
 * holder per instrument, builds day bars, adds swaps and resets day statistics on a new-day quote,
 * runs pending orders through the price calculator and order executor, and closes positions whose
 * stop-loss or take-profit fires. Client requests (PlaceOrder, CancelOrder, ReplaceOrder,
 * ClosePosition) change the shared orders dictionary and positions list, and PostSystemMessage
 * reports the changes, by numeric code, to the one registered listener. A background thread
 * started by callBack recomputes equity and latches a margin-call flag. Trading requests fail
 * until a StartEmulation message has set emulationClock, and Connect must run first so that the
 * active user and symbolRules exist.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;

using LorbeVik;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Orders;
using LorbeVik.Connection;

using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.dictionary;
using com.TalnoNor.Trading.commons.connection;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace TradeEmulation
{
	internal partial class TradeServerEmulator : ITradingVendor, IQuoteVendor, IVendor, IDisposable, IReportVendor, IHistoryVendor, IPropertiesHolder, IEmulatorAccount, IEmulatorOrders, IMarginVendor
	{
		/// <summary>
		/// Empties the pending orders, the open positions and the per-instrument quote holders.
		/// StartEmulation calls this before it reloads instruments, so nothing from a previous run
		/// is matched against new quotes.
		/// </summary>
		protected void ClearCaches()
		{
			orders.Clear();
			positions.Clear();
			quotes.Clear();
		}

		/// <summary>
		/// While this is true, UpdateBalancesLoop only sleeps. The constructor and a PauseEmulation
		/// message both set it to true.
		/// </summary>
		bool IEmulatorAccount.PauseUpdateBalance
		{
			get
			{
				return pauseUpdateBalance;
			}
			set
			{
				this.pauseUpdateBalance = value;
			}
		}

		/// <summary>
		/// Runs forever on balanceThread and ends only when Dispose aborts that thread. When paused
		/// or in multi-asset mode it polls every 200 ms. Otherwise it recomputes equity about every
		/// 10 ms from the most recent quote holder.
		/// </summary>
		private void UpdateBalancesLoop(object obj)
		{
			while (true)
			{
				if (pauseUpdateBalance || multiAsset)
				{
					Thread.Sleep(200);
				}
				else
				{
					try
					{
						// Reads the shared field once into a local, so that a concurrent
						// ProcessQuote cannot swap the holder between the null check and the call.
						var quoteHolder = lastQuoteHolder;
						if (quoteHolder != null)
						{
							UpdateBalance(quoteHolder);
						}
					}
					catch
					{
					}
					Thread.Sleep(10);
				}
			}
		}

		/// <summary>
		/// Starts with balance updates paused and day orders expiring at 16:00 (the stored time is
		/// later replaced by a UTC time-of-day in callBack). The collections start empty, and the
		/// order and trade counters start at zero, so the first id handed out is "1".
		/// </summary>
		protected TradeServerEmulator()
		{
			pauseUpdateBalance = true;
			cancelDayOrdersTime = new TimeSpan(16, 0, 0);
			failReason = Localization.GetString("connect.connection.ok");
			pin = "0";
			sessionId = "0";
			userName = AppDefaults.DefaultUserName;
			hostName = "localhost";
			timeOut = 50000;
			tradingEnabled = true;
			usersPropertyName = "Users";
			lastOrderId = 0;
			lastTradeId = 0;
			users = new Dictionary<string, EmulatorUser>();
			instruments = new Hashtable();
			orders = new ConcurrentDictionary<string, EmulatorOrder>();
			positions = new List<EmulatorOrder>();
			quotes = new Dictionary<string, QuoteHolder>();
			priceCalculator = new Pricing.ExecutionPriceCalculator(this);
			orderExecutor = new Execution.OrderExecutor(this);
		}

		public string VendorName
		{
			get
			{
				return vendorName;
			}
		}

		/// <summary>
		/// Reads the server properties file if it exists. Each child element of the first
		/// ServerProperties element becomes a SettingItem, and the whole list is applied through
		/// callBack. That first callBack also starts the balance thread.
		/// </summary>
		public void LoadServerProperties()
		{
			string text = AppPaths.GetServerPropertiesPath();
			if (!System.IO.File.Exists(text))
			{
				return;
			}
			ArrayList arrayList = new ArrayList();
			XmlDocument xmlDocument = new XmlDocument();
			// With no resolver, the document loader does not fetch external resources that the
			// file refers to.
			xmlDocument.XmlResolver = null;
			xmlDocument.Load(text);
			// The XmlNodeList indexer returns null when no element has the tag, which the next
			// check handles.
			XmlNode xmlNode = xmlDocument.GetElementsByTagName(serverPropertiesTag)[0];
			if (xmlNode != null)
			{
				XmlNodeList childNodes = xmlNode.ChildNodes;
				foreach (XmlNode xml in childNodes)
				{
					arrayList.Add(new SettingItem(xml));
				}
				callBack(arrayList);
			}
		}

		/// <summary>
		/// Creates the singleton lazily on first access and gives it its vendor name and a fresh
		/// QuoteEmulatorVendor. Dispose clears the field, so the next access builds a new emulator
		/// with empty state.
		/// </summary>
		public static TradeServerEmulator Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new TradeServerEmulator();
					instance.vendorName = LorbeVik.Cache.Routes.RouteNames.QuoteEmulation.ToString();
					instance.quoteVendor = new QuoteEmulatorVendor();
				}
				return instance;
			}
		}

		/// <summary>
		/// Stops the balance thread first, so it no longer reads positions or the active user while
		/// the emulator is torn down. Then it disconnects this vendor and the quote vendor and
		/// drops the singleton.
		/// </summary>
		public void Dispose()
		{
			if (balanceThread != null)
			{
				balanceThread.Abort();
				balanceThread = null;
			}
			if (Connected)
			{
				Disconnect(DisconnectReason.USER_INITIATED);
			}
			if (quoteVendor != null)
			{
				((IVendor)quoteVendor).Disconnect(DisconnectReason.USER_INITIATED);
			}
			quoteVendor = null;
			instance = null;
		}

		internal Dictionary<string, EmulatorUser> UserMap
		{
			get
			{
				return users;
			}
		}

		/// <summary>
		/// The getter builds a new table on each read: "__INIT__" maps to the initial properties,
		/// and each user name maps to that user's properties. The setter skips "__INIT__". It feeds
		/// the list for an existing user to that user's callBack, and for an unknown name it builds
		/// a new EmulatorUser and feeds the list to it. This setter does not add that user to users
		/// itself.
		/// </summary>
		internal Hashtable UserProperties
		{
			get
			{
				Hashtable hashtable = new Hashtable();
				hashtable["__INIT__"] = EmulatorUser.InitialProperties;
				foreach (EmulatorUser user in UserMap.Values)
				{
					hashtable[user.Name] = user.Properties;
				}
				return hashtable;
			}
			set
			{
				foreach (string text in value.Keys)
				{
					if (!(text == "__INIT__"))
					{
						if (users.ContainsKey(text))
						{
							// Each value is cast to ArrayList, so any non-"__INIT__" entry must be
							// an ArrayList or the cast throws.
							users[text].callBack((ArrayList)value[text]);
						}
						else
						{
							EmulatorUser user = new EmulatorUser(text, this);
							user.callBack((ArrayList)value[text]);
						}
					}
				}
			}
		}

		private EmulatorUser CurrentUser
		{
			get
			{
				return activeUser;
			}
			set
			{
				activeUser = value;
			}
		}

		EmulatorUser IEmulatorAccount.ActiveUser
		{
			get
			{
				return activeUser;
			}
		}

		/// <summary>
		/// With no modelling scheme every quote size passes. With a scheme only sizes up to 1.0
		/// pass.
		/// </summary>
		private bool IsQuoteSizeAcceptable(Quote3Message lastQuote)
		{
			if (string.IsNullOrEmpty(modellingScheme))
			{
				return true;
			}
			return lastQuote.Size <= 1.0;
		}

		ConcurrentDictionary<string, EmulatorOrder> IEmulatorOrders.Orders
		{
			get
			{
				return orders;
			}
		}

		List<EmulatorOrder> IEmulatorAccount.Positions
		{
			get
			{
				return positions;
			}
		}

		/// <summary>
		/// Quotes without both a Quote1 and a Quote3 are ignored entirely. Otherwise the quote
		/// becomes lastQuoteHolder for the balance thread. The stored holder is singleQuoteHolder
		/// when one is set, otherwise the holder for the instrument, created from this quote on
		/// first sight.
		/// </summary>
		public void ProcessQuote(QuoteHolder quoteHolder)
		{
			Quote1Message value = ((quoteHolder != null) ? quoteHolder.Quote1 : null);
			Quote3Message value2 = ((quoteHolder != null) ? quoteHolder.Quote3 : null);
			if (value == null || value2 == null)
			{
				return;
			}
			InstrumentDescription instrumentDescription = value.quoteAdditionalInfo.InstrumentDescription;
			lastQuoteHolder = quoteHolder;
			QuoteHolder previousQuotes = singleQuoteHolder;
			if (previousQuotes == null)
			{
				quotes.TryGetValue(instrumentDescription.InstrumentName, out previousQuotes);
				if (previousQuotes == null)
				{
					previousQuotes = new QuoteHolder(value, value2);
					quotes[instrumentDescription.InstrumentName] = previousQuotes;
				}
			}
			// On a new-day quote the stored holder still holds the previous quotes, because it is
			// only overwritten after this block. That is why the previous close prices below come
			// from the stored holder, not from the incoming one.
			if (value.quoteAdditionalInfo.NewDayQuote)
			{
				InstrumentMessage instrumentMessage = fixedInstrument;
				if (instrumentMessage == null)
				{
					instrumentMessage = (instruments[instrumentDescription.TradableId] as InstrumentMessage);
				}
				if (instrumentMessage != null)
				{
					double num = ((value != null) ? value.Ask : double.NaN);
					double num2 = ((value != null) ? value.Bid : double.NaN);
					double num3 = ((value2 != null) ? value2.Price : double.NaN);
					double num4 = double.NaN;
					double num5 = double.NaN;
					double num6 = double.NaN;
					if (previousQuotes != null)
					{
						Quote1Message value3 = previousQuotes.Quote1;
						Quote3Message value4 = previousQuotes.Quote3;
						num4 = ((value3 != null) ? value3.Ask : double.NaN);
						num5 = ((value3 != null) ? value3.Bid : double.NaN);
						num6 = ((value4 != null) ? value4.Price : double.NaN);
					}
					// Three day bars are built from the incoming quote. Type 4 uses the Quote3
					// price, type 1000 the ask and type 1 the bid. Each starts with high, low and
					// open at that price, zero volume, and the matching previous value as the
					// previous close.
					InstrumentDayBarMessage item = new InstrumentDayBarMessage();
					item.TradableId = value.TradableId;
					item.QuoteRouteId = value.QuoteRouteId;
					item.InstrumentBarType = 4;
					item.High = num3;
					item.Low = num3;
					item.Open = num3;
					item.Volume = 0.0;
					item.PreviousClosePrice = num6;
					InstrumentDayBarMessage item2 = new InstrumentDayBarMessage();
					item2.TradableId = value.TradableId;
					item2.QuoteRouteId = value.QuoteRouteId;
					item2.InstrumentBarType = 1000;
					item2.High = num;
					item2.Low = num;
					item2.Open = num;
					item2.Volume = 0.0;
					item2.PreviousClosePrice = num4;
					InstrumentDayBarMessage item3 = new InstrumentDayBarMessage();
					item3.TradableId = value.TradableId;
					item3.QuoteRouteId = value.QuoteRouteId;
					item3.InstrumentBarType = 1;
					item3.High = num2;
					item3.Low = num2;
					item3.Open = num2;
					item3.Volume = 0.0;
					item3.PreviousClosePrice = num5;
					quoteHolder.DayBars = new List<InstrumentDayBarMessage>
					{
						item,
						item2,
						item3
					};
				}
				// Adds one day of swap to each open position. The instrument's buy or sell rate is
				// picked by side, and a zero rate is skipped. TIME multiplies the rate by the
				// amount. PERCENT_ANNUAL scales by price, amount, lot size and cross price over
				// 36500. POINTS scales by point size, amount, lot size and cross price. Any other
				// swap type adds nothing.
				if (positions.Count > 0)
				{
					foreach (EmulatorOrder item4 in positions)
					{
						SwapType swapType = item4.Instrument.SwapType;
						double num7 = ((item4.Side == 10000) ? item4.Instrument.SwapBuy : item4.Instrument.SwapSell);
						if (num7 == 0.0)
						{
							continue;
						}
						if (swapType == SwapType.TIME)
						{
							num7 *= item4.Amount;
						}
						else if (swapType == SwapType.PERCENT_ANNUAL)
						{
							// Example: rate 3.65, bid 1.2, amount 1, lot size 100000 and cross
							// price 1 give 3.65 × 1.2 × 1 × 100000 × 1 / 36500 = 12 added to
							// Swaps. The 10000 side is priced at the bid and the other side at the
							// ask.
							num7 *= ((item4.Side == 10000) ? value.Bid : value.Ask) * item4.Amount * item4.LotSize * value.quoteAdditionalInfo.CrossPrice / 36500.0;
						}
						else
						{
							if (swapType != SwapType.POINTS)
							{
								continue;
							}
							num7 *= item4.Instrument.PointSize * item4.Amount * item4.LotSize * value.quoteAdditionalInfo.CrossPrice;
						}
						item4.Swaps += num7;
						// Code 17 sends the updated position together with the account message, so
						// the new swap reaches the listener.
						PostSystemMessage(17, item4, quoteHolder);
					}
				}
				// Clears today's P&L, fees, trade count and volume for each day-statistics entry
				// of the active user. This needs a connected user, because activeUser is
				// dereferenced without a check.
				List<AccountDayStatistics> items = activeUser.DayStatistics;
				for (int i = 0; i < items.Count; i++)
				{
					AccountDayStatistics stats = items[i];
					stats.SetTodayPnl(0.0);
					stats.SetTodayFees(0.0);
					stats.SetTodayTrades(0);
					stats.SetTodayVolume(0.0);
				}
			}
			// Only now is the stored holder overwritten with the new quotes, after the day bars
			// have read the previous values.
			previousQuotes.Quote1 = value;
			previousQuotes.Quote3 = value2;
			if (orders.Count > 0)
			{
				// Pending orders are checked against this quote before positions are checked, so
				// an order filled on this tick can already meet its stop-loss or take-profit
				// below.
				ProcessOrders(instrumentDescription.InstrumentName, quoteHolder);
			}
			if (positions.Count <= 0)
			{
				return;
			}
			// A do-while is fine here because the count was checked just above. When a position is
			// closed it leaves the list, so j is stepped back and the next position, which shifted
			// into slot j, is not skipped.
			int j = 0;
			do
			{
				EmulatorOrder acc = positions[j];
				// Without a single holder, only positions on the quoted instrument are checked.
				// With one, every position is checked against this quote.
				if (!(singleQuoteHolder == null && acc.Symbol != instrumentDescription.InstrumentName))
				{
					bool add = acc.Side == 10000;
					bool flag = false;
					if (acc.StopLossOrder != null)
					{
						// In LastPrice mode, a usable positive Quote3 price is used. Otherwise the
						// 10000 side tests the bid and the other side the ask. A 10000-side stop
						// fires when the price is at or below the stop, and the other side at or
						// above it.
						if (triggerMode == EmulatorSettings.TriggerMode.LastPrice && value2 != null && !double.IsNaN(value2.Price) && value2.Price > 0.0)
						{
							flag = (add ? (value2.Price <= acc.StopLossOrder.StopPrice) : (value2.Price >= acc.StopLossOrder.StopPrice));
						}
						else
						{
							flag = (add ? (value.Bid <= acc.StopLossOrder.StopPrice) : (value.Ask >= acc.StopLossOrder.StopPrice));
						}
						if (flag)
						{
							acc.StopLossOrder.Status = OrderStatus.TRIGGERED;
							PostSystemMessage(27, acc.StopLossOrder, quoteHolder);
							PostSystemMessage(106, acc.StopLossOrder, quoteHolder);
						}
					}
					// Take-profit is tested only when the stop-loss did not fire, so one tick
					// never triggers both. The comparisons are the mirror of the stop-loss test
					// and use the order's limit Price.
					if (acc.TakeProfitOrder != null && !flag)
					{
						if (triggerMode == EmulatorSettings.TriggerMode.LastPrice && value2 != null && !double.IsNaN(value2.Price) && value2.Price > 0.0)
						{
							flag = (add ? (value2.Price >= acc.TakeProfitOrder.Price) : (value2.Price <= acc.TakeProfitOrder.Price));
						}
						else
						{
							flag = (add ? (value.Bid >= acc.TakeProfitOrder.Price) : (value.Ask <= acc.TakeProfitOrder.Price));
						}
						if (flag)
						{
							acc.TakeProfitOrder.Status = OrderStatus.TRIGGERED;
							PostSystemMessage(27, acc.TakeProfitOrder, quoteHolder);
							PostSystemMessage(106, acc.TakeProfitOrder, quoteHolder);
						}
					}
					if (flag)
					{
						// A closing size of -1 is out of range, so ClosePositionInternal closes
						// the full amount and removes the position from the list.
						ClosePositionInternal(acc, -1.0, quoteHolder);
						j--;
					}
				}
			}
			while (++j < positions.Count);
		}

		/// <summary>
		/// Type 10031 measures from the current bid (10000 side) or ask (other side). Other types
		/// measure from the order's own price. The offset is subtracted for the 10000 side and
		/// added for the other side. Example: type 10031 on the 10000 side, bid 1.2000, offset
		/// 0.0010 gives 1.1990.
		/// </summary>
		internal static double CalculateTriggerPrice(EmulatorOrder order, Quote1Message lastQuote, double offset)
		{
			double result = 0.0;
			if (order.OrderType == 10031)
			{
				result = ((order.Side == 10000) ? (lastQuote.Bid - offset) : (lastQuote.Ask + offset));
			}
			else
			{
				result = ((order.Side == 10000) ? (order.Price - offset) : (order.Price + offset));
			}
			return result;
		}

		bool IEmulatorAccount.IsUnderMarginCall
		{
			get
			{
				return isUnderMarginCall;
			}
		}

		/// <summary>
		/// Returns the margin-call flag, the same value as IEmulatorAccount.IsUnderMarginCall.
		/// </summary>
		public bool IsEmptyBalance
		{
			get
			{
				return isUnderMarginCall;
			}
		}

		/// <summary>
		/// Returns 0 when no user is active, for example before Connect.
		/// </summary>
		public int UserLeverage
		{
			get
			{
				if (activeUser == null)
				{
					return 0;
				}
				return activeUser.Leverage;
			}
		}

		/// <summary>
		/// With no holder given, the stored holder for the symbol is used, and nothing happens
		/// unless it has both quotes. ReplaceOrder relies on this fallback when it passes null.
		/// </summary>
		private void ProcessOrders(string symbol, QuoteHolder quoteHolder)
		{
			if (quoteHolder == null)
			{
				QuoteHolder value = null;
				quotes.TryGetValue(symbol, out value);
				if (value == null || value.Quote1 == null || value.Quote3 == null)
				{
					return;
				}
				quoteHolder = value;
			}
			// PLINQ runs ProcessOrder for different orders on several threads at once. Enumerating
			// a ConcurrentDictionary does not throw if orders are added or removed during the
			// pass.
			orders.Values.AsParallel().ForAll(order => ProcessOrder(order, symbol, quoteHolder));
		}

		private void ProcessOrder(EmulatorOrder order, string symbol, QuoteHolder quoteHolder)
		{
			// Orders on other symbols are skipped unless a single holder feeds every instrument.
			if (singleQuoteHolder == null && order.Symbol != symbol)
			{
				return;
			}
			// An order whose ValidUntil is earlier than the quote time is cancelled. The exception
			// is time-in-force 10010 or 11000 in LastPrice mode, which never expire here. Orders
			// that survive are priced first, and that price result goes to the executor.
			if (!((order.TimeInForce == 10010 || order.TimeInForce == 11000) && triggerMode == EmulatorSettings.TriggerMode.LastPrice) && order.ValidUntil < quoteHolder.Quote1.cTime)
			{
				CancelOrderInternal(order.Id, quoteHolder);
			}
			else
			{
				Pricing.PriceResult key = priceCalculator.Calculate(new Pricing.PriceRequest
				{
					Order = order,
					QuoteHolder = quoteHolder,
					TriggerMode = triggerMode
				});
				orderExecutor.Execute(new Execution.ExecutionRequest
				{
					Order = order,
					QuoteHolder = quoteHolder,
					Price = key,
					TriggerMode = triggerMode
				});
			}
		}

		/// <summary>
		/// Returns at once once the margin-call flag is set, so equity stays frozen until
		/// StartEmulation clears the flag. Equity is the balance plus each position's P&amp;L. A
		/// position on the quoted instrument is recalculated, which also updates its CurrentPnl.
		/// Any other position adds its last cached CurrentPnl.
		/// </summary>
		private void UpdateBalance(QuoteHolder quoteHolder)
		{
			if (isUnderMarginCall)
			{
				return;
			}
			Quote1Message quoteMessage = ((quoteHolder == null) ? null : quoteHolder.Quote1);
			double num = activeUser.Balance;
			try
			{
				for (int i = 0; i < positions.Count; i++)
				{
					EmulatorOrder position = positions[i];
					if (position != null && quoteMessage != null)
					{
						num += ((((QuoteMessage)quoteMessage).TradableId == position.TradableId) ? CalculatePnl(position, RecalcMode.Profit, quoteHolder) : position.CurrentPnl);
					}
				}
				// If the loop throws, this assignment is skipped and the previous equity stays in
				// place. The observer is still notified below.
				activeUser.Equity = num;
			}
			catch
			{
			}
			if (balanceObserver != null)
			{
				balanceObserver.Notify();
			}
			// At zero or negative equity, the triggering quote is put into the shared quote cache
			// when it is not already the last quote there, and the margin-call flag is latched.
			if (activeUser.Equity <= 0.0)
			{
				try
				{
					QuoteCache quoteCache = ((TradingCore)TradingCore.GetInstance()).Cache.GetQuoteCache();
					if (quoteCache != null && quoteMessage != null && quoteCache.GetLastQuote(quoteMessage.TradableId, quoteMessage.QuoteRouteId) != quoteMessage)
					{
						quoteCache.AddQuote(quoteMessage);
					}
				}
				catch
				{
				}
				isUnderMarginCall = true;
			}
		}

		/// <summary>
		/// Prices a 10000-side position at the bid and the other side at the ask. The Quote3 price
		/// is used instead when that price is zero, or in LastPrice mode, but only if the Quote3
		/// price is a positive number. The result is also stored as CurrentPnl. With no Quote1 it
		/// returns 0 and leaves CurrentPnl unchanged.
		/// </summary>
		private double CalculatePnl(EmulatorOrder position, RecalcMode recalcMode, QuoteHolder quoteHolder)
		{
			double result = 0.0;
			bool isLong = position.Side == 10000;
			Quote1Message value = ((quoteHolder != null) ? quoteHolder.Quote1 : null);
			Quote3Message value2 = ((quoteHolder != null) ? quoteHolder.Quote3 : null);
			if (value != null)
			{
				double num = (isLong ? value.Bid : value.Ask);
				if (num == 0.0 || triggerMode == EmulatorSettings.TriggerMode.LastPrice)
				{
					if (value2 != null && !double.IsNaN(value2.Price) && value2.Price > 0.0)
					{
						num = value2.Price;
					}
				}
				position.CurrentPnl = result = CalculatePnl(isLong, position.OpenPrice, num, position.Instrument, recalcMode, position.Amount, value.quoteAdditionalInfo.CrossPrice, position.Swaps);
			}
			return result;
		}

		double IEmulatorAccount.RecalcBalance(bool isLong, double price, double lastPrice, TradingInstrument instrument, RecalcMode recalcMode, double volume, double crossPrice, double swaps)
		{
			return CalculatePnl(isLong, price, lastPrice, instrument, recalcMode, volume, crossPrice, swaps);
		}

		/// <summary>
		/// The Profit flag adds the price move times volume, cross price, lot size and contract
		/// multiplier, rounded to cents. The Fees flag subtracts the user's commission (fixed, or
		/// per unit of volume) and adds the swaps. Example: 10000 side, open 1.1000, last 1.1050,
		/// volume 2, cross price 1, lot size 100000, multiplier 1 gives 0.005 × 2 × 100000 =
		/// 1000.00.
		/// </summary>
		private double CalculatePnl(bool isLong, double price, double lastPrice, TradingInstrument instrument, RecalcMode recalcMode, double volume, double crossPrice, double swaps)
		{
			double num = 0.0;
			if ((recalcMode & RecalcMode.Profit) == RecalcMode.Profit)
			{
				double num2 = (isLong ? (lastPrice - price) : (price - lastPrice)) * volume * crossPrice * instrument.LotSize * InstrumentUtils.GetContractMultiplier(instrument);
				num += Math.Round(num2, 2);
			}
			if ((recalcMode & RecalcMode.Fees) == RecalcMode.Fees)
			{
				num -= (activeUser.FixedCommission ? activeUser.Commission : (activeUser.Commission * volume));
				num += swaps;
			}
			return num;
		}

		EmulatorOrder IEmulatorOrders.GetPosition(string id)
		{
			return FindPosition(id);
		}

		/// <summary>
		/// A linear search of the positions list by Id. It returns null when no position matches.
		/// </summary>
		private EmulatorOrder FindPosition(string id)
		{
			int num = 0;
			EmulatorOrder result;
			for (;;)
			{
				if (num == positions.Count)
				{
					result = null;
					break;
				}
				EmulatorOrder position = positions[num];
				if (position.Id == id)
				{
					result = position;
					break;
				}
				num++;
			}
			return result;
		}

		string IEmulatorAccount.ClosePosition(EmulatorOrder closingOrder, double closingLots, QuoteHolder quoteHolder, VendorResponse parameter)
		{
			return ClosePositionInternal(closingOrder, closingLots, quoteHolder, parameter);
		}

		/// <summary>
		/// Closes all or part of a position. A closing size of zero or less, or above the amount,
		/// means a full close. The result is the order id on success, or an error code, which the
		/// caller may also receive through parameter. Failure codes end in an underscore, which
		/// ClosePosition tests for.
		/// </summary>
		private string ClosePositionInternal(EmulatorOrder closingOrder, double closingLots, QuoteHolder quoteHolder, VendorResponse parameter = null)
		{
			string text = string.Empty;
			if (closingOrder == null)
			{
				// A null position returns an empty string and sets that empty string as the error.
				text = "";
				if (parameter != null)
				{
					parameter.SetError(text);
				}
				return text;
			}
			// A holder without Quote1 falls back to the stored holder for the position's symbol.
			// That holder must carry both quotes, or the result is "NO_QUOTES_".
			if (quoteHolder == null || quoteHolder.Quote1 == null)
			{
				QuoteHolder value = null;
				quotes.TryGetValue(closingOrder.Symbol, out value);
				if (value == null || value.Quote1 == null || value.Quote3 == null)
				{
					text = "NO_QUOTES_";
					if (parameter != null)
					{
						parameter.SetError(text);
					}
					return text;
				}
				quoteHolder = value;
			}
			Quote1Message quoteMessage = quoteHolder.Quote1;
			Quote3Message quoteMessage2 = quoteHolder.Quote3;
			bool flag = closingOrder.Side == 10000;
			double amount = closingOrder.Amount;
			if (closingLots <= 0.0 || closingLots > amount)
			{
				closingLots = amount;
			}
			double num = double.NaN;
			// The close price is the Quote3 price in LastPrice mode. Otherwise it is the bid for
			// the 10000 side and the ask for the other side. If that is NaN, the Quote3 price is
			// used when it is a number.
			if (triggerMode == EmulatorSettings.TriggerMode.LastPrice && !double.IsNaN(quoteMessage2.Price))
			{
				num = quoteMessage2.Price;
			}
			else
			{
				num = (flag ? quoteMessage.Bid : quoteMessage.Ask);
			}
			if (double.IsNaN(num) && !double.IsNaN(quoteMessage2.Price))
			{
				num = quoteMessage2.Price;
			}
			// On a full close the position is removed first, then its P&L and fees go into the
			// balance. The fee pass has the Fees flag only, so the zero prices add no profit, and
			// the accumulated swaps are included in the fee.
			if (closingLots == amount)
			{
				closingOrder.ClosePrice = num;
				closingOrder.CloseTime = ((QuoteMessage)quoteMessage).cTime;
				positions.Remove(closingOrder);
				double pnl = CalculatePnl(closingOrder, RecalcMode.Profit, quoteHolder);
				activeUser.Balance += pnl;
				double fee = CalculatePnl(false, 0.0, 0.0, closingOrder.Instrument, RecalcMode.Fees, closingOrder.Amount, 0.0, closingOrder.Swaps);
				activeUser.Balance += fee;
				closingOrder.Pnl = pnl;
				// Every close is added to the first day-statistics entry only.
				AccountDayStatistics stats = activeUser.DayStatistics[0];
				stats.SetTodayVolume(stats.GetTodayVolume() + closingLots);
				stats.SetTodayTrades(stats.GetTodayTrades() + 1);
				stats.SetTodayFees(stats.GetTodayFees() + fee);
				stats.SetTodayPnl(stats.GetTodayPnl() + closingOrder.Pnl);
				closingOrder.RemainingAmount = 0.0;
				// The position keeps its old id as PositionId and takes a new order id from the
				// shared counter. The trade (code 50) and the position-closed message (code 18)
				// therefore carry the closing order id and the position id separately.
				closingOrder.PositionId = closingOrder.Id;
				closingOrder.Id = (++lastOrderId).ToString();
				closingOrder.PositionSide = ((closingOrder.Side == 10000) ? 0 : 1);
				closingOrder.CloseCommission = fee;
				closingOrder.TotalCommission += closingOrder.CloseCommission;
				PostSystemMessage(50, closingOrder, quoteHolder);
				PostSystemMessage(18, closingOrder, quoteHolder);
			}
			else
			{
				// A partial close splits a clone off as the closed part and reduces the original.
				// The subtraction goes through decimal to avoid binary drift: in double, 0.3 - 0.1
				// gives 0.19999999999999998, in decimal it gives 0.2.
				EmulatorOrder closedPart = closingOrder.Clone();
				closedPart.Amount = closingLots;
				closingOrder.Amount = (double)((decimal)closingOrder.Amount - (decimal)closingLots);
				double pnl = CalculatePnl(closedPart, RecalcMode.Profit, quoteHolder);
				activeUser.Balance += pnl;
				// Swaps are passed as zero here, so a partial close only charges the commission.
				// The swaps stay on the remaining position.
				double fee = CalculatePnl(false, 0.0, 0.0, closedPart.Instrument, RecalcMode.Fees, closedPart.Amount, 0.0, 0.0);
				activeUser.Balance += fee;
				closedPart.RemainingAmount = closingOrder.Amount;
				closedPart.PositionId = closingOrder.Id;
				closedPart.PositionSide = ((closingOrder.Side == 10000) ? 0 : 1);
				closedPart.ClosePrice = num;
				closedPart.CloseTime = ((QuoteMessage)quoteMessage).cTime;
				closedPart.Pnl = pnl;
				closedPart.CloseCommission = fee;
				closingOrder.TotalCommission += closedPart.CloseCommission;
				AccountDayStatistics stats = activeUser.DayStatistics[0];
				stats.SetTodayVolume(stats.GetTodayVolume() + closingLots);
				stats.SetTodayTrades(stats.GetTodayTrades() + 1);
				stats.SetTodayFees(stats.GetTodayFees() + fee);
				stats.SetTodayPnl(stats.GetTodayPnl() + closedPart.Pnl);
				// The closed part is reported as a trade, and the shrunken position is re-sent
				// with code 17 so its new amount reaches the listener.
				PostSystemMessage(50, closedPart, quoteHolder);
				PostSystemMessage(17, closingOrder, quoteHolder);
			}
			// After a full close Id holds the new closing order id. After a partial close it is
			// still the position's id.
			text = (closingOrder.Id ?? closingOrder.PositionId);
			if (parameter != null)
			{
				parameter.Result = text;
			}
			return text;
		}

		/// <summary>
		/// Copies the order keys first, trying up to five times and skipping an attempt whose copy
		/// throws. It then cancels each of those orders and closes every position. Positions are
		/// closed from an array copy, because each full close removes its entry from the list.
		/// </summary>
		public void CloseAllPositions()
		{
			ArrayList arrayList = null;
			for (int i = 0; i < 5; i++)
			{
				try
				{
					arrayList = new ArrayList(orders.Keys);
				}
				catch
				{
					continue;
				}
				break;
			}
			if (arrayList != null)
			{
				foreach (string orderId in arrayList)
				{
					CancelOrderInternal(orderId, singleQuoteHolder);
				}
			}
			EmulatorOrder[] array = positions.ToArray();
			foreach (EmulatorOrder closingOrder in array)
			{
				ClosePositionInternal(closingOrder, -1.0, singleQuoteHolder);
			}
		}

		string IEmulatorOrders.CancelOrder(string orderId, QuoteHolder quoteHolder, VendorResponse parameter)
		{
			return CancelOrderInternal(orderId, quoteHolder, parameter);
		}

		/// <summary>
		/// Ids that SlTpOrderIds recognises refer to a stop-loss or take-profit of a parent. On a
		/// pending parent order, only that leg's prices are cleared and the parent is re-sent as
		/// REPLACED. On an open position, the leg order is reported as REJECTED and detached. Such
		/// an id is returned as a success even when no parent is found.
		/// </summary>
		private string CancelOrderInternal(string orderId, QuoteHolder quoteHolder, VendorResponse parameter = null)
		{
			if (SlTpOrderIds.TryParse(orderId, out var parentId, out var isStopLoss))
			{
				EmulatorOrder value;
				orders.TryGetValue(parentId, out value);
				if (value != null)
				{
					if (isStopLoss)
					{
						value.Status = OrderStatus.REPLACED;
						// Clearing a stop-loss also clears its limit price, so neither leg price
						// remains on the parent.
						value.SlTp.StopLossPrice = (value.SlTp.StopLossLimitPrice = double.NaN);
						PostSystemMessage(27, value, quoteHolder);
					}
					else
					{
						value.Status = OrderStatus.REPLACED;
						value.SlTp.TakeProfitPrice = double.NaN;
						PostSystemMessage(27, value, quoteHolder);
					}
				}
				else
				{
					EmulatorOrder position = FindPosition(parentId);
					if (position != null)
					{
						if (isStopLoss)
						{
							position.StopLossOrder.Status = OrderStatus.REJECTED;
							PostSystemMessage(26, position.StopLossOrder, quoteHolder);
							PostSystemMessage(106, position.StopLossOrder, quoteHolder);
							position.StopLossOrder = null;
						}
						else
						{
							position.TakeProfitOrder.Status = OrderStatus.REJECTED;
							PostSystemMessage(26, position.TakeProfitOrder, quoteHolder);
							PostSystemMessage(106, position.TakeProfitOrder, quoteHolder);
							position.TakeProfitOrder = null;
						}
					}
				}
				if (parameter != null)
				{
					parameter.Result = orderId;
				}
				return orderId;
			}
			// A plain order must still be pending. It is removed atomically, marked REJECTED, and
			// reported with codes 26 and 106. An unknown id gives "ORDER_DOES_NOT_EXISTS_".
			if (orders.TryRemove(orderId, out var removed))
			{
				removed.Status = OrderStatus.REJECTED;
				PostSystemMessage(26, removed, quoteHolder);
				PostSystemMessage(106, removed, quoteHolder);
				if (parameter != null)
				{
					parameter.Result = orderId;
				}
				return orderId;
			}
			if (parameter != null)
			{
				parameter.SetError("ORDER_DOES_NOT_EXISTS_");
			}
			return "ORDER_DOES_NOT_EXISTS_";
		}

		/// <summary>
		/// Cancels each pending order of the account, either on the given instrument or, when
		/// tradableId is null, on any instrument. It returns "&lt;accepted/&gt;" when at least one
		/// order matched, otherwise the not-found code.
		/// </summary>
		private string CancelOrdersForAccount(Account account, string tradableId, VendorResponse parameter = null)
		{
			if (account == null)
			{
				if (parameter != null)
				{
					parameter.SetError("ORDER_DOES_NOT_EXISTS_");
				}
				return "ORDER_DOES_NOT_EXISTS_";
			}
			bool flag = false;
			// The keys are copied first, because cancelling removes entries from the dictionary
			// being walked.
			ArrayList arrayList = new ArrayList(orders.Keys);
			foreach (string item in arrayList)
			{
				EmulatorOrder order = orders[item];
				if ((order.TradableId == tradableId || tradableId == null) && order.Account == account)
				{
					CancelOrderInternal(item, null, null);
					flag = true;
				}
			}
			string text = string.Empty;
			if (flag)
			{
				text = "<accepted/>";
				if (parameter != null)
				{
					parameter.Result = text;
				}
			}
			else
			{
				text = "ORDER_DOES_NOT_EXISTS_";
				if (parameter != null)
				{
					parameter.SetError("ORDER_DOES_NOT_EXISTS_");
				}
			}
			return text;
		}

		/// <summary>
		/// Requires emulationClock and a Quote1 for the order's symbol. It moves the clock to the
		/// last quote time, looks up the instrument on route -200, validates the amount against the
		/// lot step, rounds prices, and works out the expiry. Then it stores the order, reports it,
		/// and may execute it at once. The response carries "&lt;order-id&gt;…&lt;/order-id&gt;" or
		/// an XML error.
		/// </summary>
		public VendorResponse PlaceOrder(PlaceOrderMessage placeOrderMessage)
		{
			VendorResponse response = new VendorResponse(placeOrderMessage);
			if (emulationClock == null)
			{
				response.SetError("<error code=\"-1\">No quotes</error>");
				return response;
			}
			// lastQuoteHolder is dereferenced without a check, so a quote must have arrived before
			// the first order.
			emulationClock.TimeUpdated?.Invoke(lastQuoteHolder.Quote1.cTime);
			EmulatorOrder order = EmulatorOrder.FromPlaceOrderMessage(placeOrderMessage);
			string symbol = order.Symbol;
			QuoteHolder value = null;
			quotes.TryGetValue(symbol, out value);
			if (value == null || value.Quote1 == null)
			{
				response.SetError("<error code=\"-1\">No price available for " + symbol + "</error>");
				return response;
			}
			Quote1Message quoteMessage = value.Quote1;
			CacheManager cacheManager = ((TradingCore)TradingCore.GetInstance()).Cache;
			order.Instrument = cacheManager.GetInstruments().GetInstrumentByTradableIdRouteId(order.TradableId, -200);
			if (order.Instrument == null)
			{
				response.SetError("<error code=\"-1\">No trading instrument for " + symbol + "</error>");
				return response;
			}
			order.LotSize = order.Instrument.LotSize;
			decimal num = (decimal)order.Amount;
			// The amount is checked in decimal. It must be positive and, when a lot step is set, a
			// whole multiple of it. Example: amount 0.15 with step 0.1 leaves 0.05, so the order
			// is rejected. A lot step of zero skips the multiple check.
			if (num <= 0m || (order.Instrument.LotStep != 0m && num % order.Instrument.LotStep != 0m))
			{
				response.SetError($"<error code=\"-1\">Invalid amount '{order.Amount}' </error>");
				return response;
			}
			order.Price = order.Instrument.RoundFloatPrice(order.Price);
			order.StopPrice = order.Instrument.RoundFloatPrice(order.StopPrice);
			order.OpenTime = ((QuoteMessage)quoteMessage).cTime;
			// Type 10073 opens at its stop price. Every other type opens at its limit price.
			order.OpenPrice = ((order.OrderType != 10073) ? order.Price : order.StopPrice);
			DateTime cTime = ((QuoteMessage)quoteMessage).cTime;
			DateTime dateTime;
			switch (order.TimeInForce)
			{
			// A day order expires at the cancel time on the quote's date. If the quote is already
			// past that hour and minute, it expires the next day instead. Example: cancel time
			// 16:00 and a quote at 17:30 give expiry at 16:00 the next day.
			case 10011:
				dateTime = new DateTime(cTime.Year, cTime.Month, cTime.Day, cancelDayOrdersTime.Hours, cancelDayOrdersTime.Minutes, cancelDayOrdersTime.Seconds, DateTimeKind.Utc);
				if (cTime.Hour > dateTime.Hour || (cTime.Hour == dateTime.Hour && cTime.Minute > dateTime.Minute))
				{
					dateTime = dateTime.AddDays(1.0);
				}
				cTime = dateTime;
				break;
			// 10008 effectively never expires, 11003 takes the message's expiration time (which
			// must be set), and 11009 is refused with an exception. Any other value leaves
			// ValidUntil at the quote time, so ProcessOrder cancels the order on the first later
			// quote unless its time-in-force is exempt.
			case 10008:
				cTime = new DateTime(3000, 1, 1);
				break;
			case 11003:
				cTime = placeOrderMessage.GetExpirationTime().Value;
				break;
			case 11009:
				throw new NotSupportedException(Localization.GetString("IsAllowedResponceReason.NotSupportedTIF") + " in EvoCode");
			}
			order.SlTp = ((placeOrderMessage.GetSlTp() == null) ? null : ((SlTpHolder)placeOrderMessage.GetSlTp().Clone()));
			order.ValidUntil = cTime;
			// The id is taken before the margin-call check, so a rejected order still uses up a
			// number.
			order.Id = (++lastOrderId).ToString();
			order.Status = OrderStatus.EXECUTING;
			if (isUnderMarginCall)
			{
				response.SetError("<error code=\"-1\">Not enough balance to open position</error>");
				return response;
			}
			// The new order is reported (codes 27 and 106) before it is stored and processed, so
			// the listener learns of it before any fill message.
			PostSystemMessage(27, order, value);
			PostSystemMessage(106, order, value);
			orders[order.Id] = order;
			// A stop-loss (10072) or take-profit (10071) order bound to an open position is
			// attached to it. ProcessQuote then tests that position's exits against it.
			if (order.OrderType == 10072 || order.OrderType == 10071)
			{
				EmulatorOrder position = FindPosition(order.BoundToOrderId);
				if (position != null)
				{
					if (order.OrderType == 10072)
					{
						position.StopLossOrder = order;
					}
					else
					{
						position.TakeProfitOrder = order;
					}
				}
			}
			// Type 10031, or any order when not in LastPrice mode, is tried at once against the
			// current quote. Other orders wait for the next quote.
			if (order.OrderType == 10031 || triggerMode != EmulatorSettings.TriggerMode.LastPrice)
			{
				ProcessOrder(order, symbol, value);
			}
			// The executor may have set REJECTED. The error text is then the margin-call message,
			// the order's own reason, or a generic "Rejected", in that order of preference.
			if (order.Status != OrderStatus.REJECTED)
			{
				response.Result = "<order-id>" + order.Id + "</order-id>";
			}
			else if (isUnderMarginCall)
			{
				response.SetError("<error code=\"-1\">Not enough balance to open position</error>");
			}
			else if (!string.IsNullOrEmpty(order.RejectReason))
			{
				response.SetError("<error code=\"-1\">" + order.RejectReason + "</error>");
			}
			else
			{
				response.SetError("<error code=\"-1\">Rejected</error>");
			}
			return response;
		}

		/// <summary>
		/// Needs emulationClock and moves it to the last quote time. A batch starts as an error and
		/// turns into "&lt;accepted/&gt;" as soon as one cancel in it succeeds. A single id cancels
		/// that order. Otherwise every order of the account on the message's instrument is
		/// cancelled.
		/// </summary>
		public VendorResponse CancelOrder(CancelOrderMessage cancelOrderMessage)
		{
			VendorResponse response = new VendorResponse(cancelOrderMessage);
			if (emulationClock == null)
			{
				response.SetError("<error code=\"-1\">No quotes</error>");
				return response;
			}
			emulationClock.TimeUpdated?.Invoke(lastQuoteHolder.Quote1.cTime);
			List<CancelOrderMessage> batchMessages = cancelOrderMessage.BatchMessages;
			if (batchMessages != null)
			{
				response.SetError("ORDER_DOES_NOT_EXISTS_");
				foreach (CancelOrderMessage item in batchMessages)
				{
					string orderId = item.GetOrderId();
					if (orderId != null && CancelOrderInternal(orderId, null, response) != "ORDER_DOES_NOT_EXISTS_")
					{
						response.SetSuccess("<accepted/>");
					}
				}
				return response;
			}
			if (cancelOrderMessage.GetOrderId() != null)
			{
				CancelOrderInternal(cancelOrderMessage.GetOrderId(), null, response);
				return response;
			}
			Account account = cancelOrderMessage.Account;
			string tradableId = cancelOrderMessage.GetInstrument().TradableId;
			CancelOrdersForAccount(account, tradableId, response);
			return response;
		}

		/// <summary>
		/// A stop-loss or take-profit id on an open position changes only that leg's price, and
		/// only when the rounded price differs. Any change is reported and the symbol's orders are
		/// reprocessed against the stored quote. For a plain pending order, amount, price and
		/// time-in-force must all be present, because reading Value on an empty nullable throws.
		/// The other fields are applied when present.
		/// </summary>
		public VendorResponse ReplaceOrder(ReplaceOrderMessage replaceOrderMessage)
		{
			VendorResponse response = new VendorResponse(replaceOrderMessage);
			if (emulationClock == null)
			{
				response.SetError("<error code=\"-1\">No quotes</error>");
				return response;
			}
			emulationClock.TimeUpdated?.Invoke(lastQuoteHolder.Quote1.cTime);
			EmulatorOrder order = null;
			string orderId = replaceOrderMessage.GetOrderId();
			if (SlTpOrderIds.TryParse(orderId, out var parentId, out bool isStopLoss))
			{
				double value = replaceOrderMessage.GetPrice().Value;
				EmulatorOrder position = FindPosition(parentId);
				if (position != null)
				{
					value = position.Instrument.RoundFloatPrice(value);
					if (isStopLoss && position.StopLossOrder.StopPrice != value)
					{
						position.StopLossOrder.StopPrice = value;
						position.StopLossOrder.Status = OrderStatus.REPLACED;
						order = position.StopLossOrder;
					}
					if (!isStopLoss && position.TakeProfitOrder.Price != value)
					{
						position.TakeProfitOrder.Price = value;
						position.TakeProfitOrder.Status = OrderStatus.REPLACED;
						order = position.TakeProfitOrder;
					}
				}
				if (order != null)
				{
					PostSystemMessage(27, order, null);
					PostSystemMessage(106, order, null);
					ProcessOrders(order.Symbol, null);
				}
				response.Result = orderId;
				return response;
			}
			if (!orders.TryGetValue(orderId, out var existing))
			{
				response.SetError("ORDER_DOES_NOT_EXISTS_");
				return response;
			}
			existing.Amount = replaceOrderMessage.GetAmount().Value;
			if (replaceOrderMessage.GetOrderType().HasValue)
			{
				existing.OrderType = replaceOrderMessage.GetOrderType().Value;
			}
			if (replaceOrderMessage.GetSide().HasValue)
			{
				existing.Side = replaceOrderMessage.GetSide().Value;
			}
			// Type 10073 takes the new price as its stop price. Other types take it as the limit
			// price and take a stop price only when one is supplied. OpenPrice is then set by the
			// same rule PlaceOrder uses.
			if (existing.OrderType == 10073)
			{
				existing.StopPrice = existing.Instrument.RoundFloatPrice(replaceOrderMessage.GetPrice().Value);
			}
			else
			{
				existing.Price = existing.Instrument.RoundFloatPrice(replaceOrderMessage.GetPrice().Value);
				if (replaceOrderMessage.GetStopPrice().HasValue)
				{
					existing.StopPrice = existing.Instrument.RoundFloatPrice(replaceOrderMessage.GetStopPrice().Value);
				}
			}
			existing.OpenPrice = ((existing.OrderType != 10073) ? existing.Price : existing.StopPrice);
			existing.TimeInForce = replaceOrderMessage.GetTimeInForce().Value;
			existing.BoundToOrderId = replaceOrderMessage.GetBoundToOrderId();
			// An explicit expiry is applied only for time-in-force 11003 when the message carries
			// one. Otherwise ValidUntil keeps its earlier value.
			if (existing.TimeInForce == 11003 && replaceOrderMessage.GetExpirationTime().HasValue)
			{
				existing.ValidUntil = (existing.ExpireTime = replaceOrderMessage.GetExpirationTime().Value);
			}
			existing.SlTp = ((replaceOrderMessage.GetSlTp() == null) ? null : ((SlTpHolder)replaceOrderMessage.GetSlTp().Clone()));
			existing.Status = OrderStatus.REPLACED;
			PostSystemMessage(27, existing, null);
			PostSystemMessage(106, existing, null);
			// The changed order is run against the stored quote for its symbol right away, so a
			// new price that is already reached fills without waiting for a tick.
			ProcessOrders(existing.Symbol, null);
			response.Result = orderId;
			return response;
		}

		public VendorResponse RollbackPosition(RollbackPositionMessage rollbackPositionMessage)
		{
			throw new NotSupportedException("Rollback Position not supported by TradeServerEmulator");
		}

		/// <summary>
		/// Needs emulationClock, which it moves to the last quote time. With an order id, the
		/// matching position is closed fully, or by the given amount, and a missing position gives
		/// error 4108. Without an id, every position of the account on the message's instrument is
		/// closed. Success is "&lt;accepted/&gt;", and "POSITION_WASNT_OPENED_" means nothing was
		/// closed.
		/// </summary>
		public VendorResponse ClosePosition(ClosePositionRequest closePositionMessage)
		{
			VendorResponse response = new VendorResponse(closePositionMessage);
			if (emulationClock == null)
			{
				response.SetError("<error code=\"-1\">No quotes</error>");
				return response;
			}
			emulationClock.TimeUpdated?.Invoke(lastQuoteHolder.Quote1.cTime);
			if (closePositionMessage == null)
			{
				response.SetError("POSITION_WASNT_OPENED_");
				return response;
			}
			string orderId = closePositionMessage.GetOrderId();
			if (!string.IsNullOrEmpty(orderId))
			{
				EmulatorOrder position = FindPosition(orderId);
				if (position != null)
				{
					double closingLots = closePositionMessage.GetAmount().HasValue ? closePositionMessage.GetAmount().Value : (-1.0);
					ClosePositionInternal(position, closingLots, null, response);
				}
				else
				{
					response.SetError("<error code=\"4108\">Position was not found</error>");
				}
			}
			else
			{
				bool flag = false;
				InstrumentDescription instrumentDescription = closePositionMessage.GetInstrument();
				Account account = closePositionMessage.Account;
				for (int i = 0; i < positions.Count; i++)
				{
					EmulatorOrder position2 = positions[i];
					// The instrument and account are compared with ==. A close counts as a success
					// when its result does not end in an underscore. The index steps back after a
					// success because the full close removed that entry.
					if (instrumentDescription == position2.Instrument.InstrumentDescription && account == position2.Account && !ClosePositionInternal(position2, -1.0, null, response).EndsWith("_"))
					{
						flag = true;
						i--;
					}
				}
				if (flag)
				{
					response.SetSuccess("<accepted/>");
				}
				else
				{
					response.SetError("POSITION_WASNT_OPENED_");
				}
			}
			return response;
		}

		public ReportResult GetReport(ReportRequestParams paramsTable)
		{
			return null;
		}

		/// <summary>
		/// Hands the request to the margin provider of the trading core's cache. The
		/// null-conditional chain skips the call when the core, cache or data cache is missing.
		/// </summary>
		public void GetMargin(MarginRequest request)
		{
			((TradingCore)TradingCore.GetInstance())?.Cache?.DCache?.GetMarginProvider().GetMargin(request);
		}

		public bool SubscribeQuote(SubscribeQuoteMessage subscribeVendorMessage)
		{
			return quoteVendor.SubscribeQuote(subscribeVendorMessage);
		}

		public bool UnSubscribeQuote(SubscribeQuoteMessage subscribeVendorMessage)
		{
			return quoteVendor.UnSubscribeQuote(subscribeVendorMessage);
		}

		/// <summary>
		/// Returns the stored rule list for the symbol, or a new empty list that is not stored.
		/// symbolRules exists only after ResetSymbolRules, which Connect calls.
		/// </summary>
		internal List<string> GetSymbolRules(string symbol)
		{
			List<string> value;
			List<string> result;
			if (symbolRules.TryGetValue(symbol, out value))
			{
				result = value;
			}
			else
			{
				result = new List<string>();
			}
			return result;
		}

		/// <summary>
		/// Replaces the rule map and returns an empty table. Connect assigns that table to
		/// instruments, so the instrument list is emptied as well.
		/// </summary>
		private Hashtable ResetSymbolRules()
		{
			symbolRules = new Dictionary<string, List<string>>();
			return new Hashtable();
		}

		/// <summary>
		/// Builds one instrument message per cached instrument, keyed by TradableId. Each
		/// instrument's current-price source follows the trigger mode: openBid for BidAsk, lastReal
		/// otherwise. Nothing is loaded when the data cache is absent.
		/// </summary>
		private void LoadInstruments()
		{
			CacheManager cacheManager = ((TradingCore)TradingCore.GetInstance()).Cache;
			if (cacheManager.DCache == null)
			{
				return;
			}
			foreach (TradingInstrument item in ((InstrumentsCache)cacheManager.DCache.Instruments).getSortedInstruments(InstrumentFilter.All))
			{
				item.CurPriceSource = ((triggerMode == EmulatorSettings.TriggerMode.BidAsk) ? CurPriceSource.openBid : CurPriceSource.lastReal);
				instruments[item.TradableId] = item.CreateInstrumentMessage();
			}
		}

		public List<HistoryBar> GetHistory(HistoryParams historyParams)
		{
			return new List<HistoryBar>();
		}

		/// <summary>
		/// Most message types are handled here and then also forwarded to the quote vendor after
		/// the switch. GetProperties returns early and is not forwarded.
		/// </summary>
		public void SendMessageToVendor(VendorMessageBase message)
		{
			switch (message.GetMessageType())
			{
			case VendorMessageType.HistoryRequest:
			{
				HistoryRequestMessage historyMessage = (HistoryRequestMessage)message;
				HistoryRequest historyRequest = historyMessage.GetHistoryRequest();
				HistoryParams historyParams = historyMessage.GetHistoryParams();
				CancellationToken cancelationTokenSrc = historyMessage.GetCancellationToken();
				long limit = 864000000000L;
				HistoryLoader.Load(this, historyRequest, historyParams, cancelationTokenSrc, limit);
				break;
			}
			case VendorMessageType.PauseEmulation:
				pauseUpdateBalance = true;
				break;
			case VendorMessageType.StartEmulation:
			{
				// Only a start message that carries user properties resets the run. It clears the
				// caches, reloads instruments, applies the properties to the active user, sets the
				// margin-call level, toggles the SLTP rule, re-sends the account, clears the
				// margin call and drops the single holder.
				StartEmulationMessage startMessage = (StartEmulationMessage)message;
				if (startMessage.GetUserProperties() != null)
				{
					ClearCaches();
					LoadInstruments();
					activeUser.callBack(startMessage.GetUserProperties());
					// Example: leverage 50 and initial balance 10000 give (100 - 50) × 10000 / 100
					// = 5000.
					marginCallLevel = ((double)(100 - activeUser.Leverage) * activeUser.InitialBalance / 100.0);
					if (serverRules != null)
					{
						serverRules.AddGlobalRule("FUNCTION_SLTP", multiAsset ? "0" : "1");
					}
					PostSystemMessage(14, null, null);
					isUnderMarginCall = false;
					if (startMessage.GetBalanceObserver() != null)
					{
						balanceObserver = startMessage.GetBalanceObserver();
					}
					singleQuoteHolder = null;
				}
				break;
			}
			case VendorMessageType.SetProperties:
			{
				// Non-empty properties are applied here. The message is forwarded to the quote
				// vendor here and again after the switch, and that second forward also resets
				// emulationClock to null.
				ArrayList properties = ((SetPropertiesMessage)message).GetProperties();
				if (properties.Count > 0)
				{
					callBack(properties);
				}
				if (quoteVendor != null)
				{
					((IVendor)quoteVendor).SendMessageToVendor(message);
				}
				break;
			}
			case VendorMessageType.GetProperties:
			{
				GetPropertiesMessage propertiesMessage = (GetPropertiesMessage)message;
				// Starts from the connection values and this vendor's own settings. Quote-vendor
				// settings are added only under keys not already present. The three emulator
				// settings are then written last, so they always carry the current values.
				Hashtable hashtable = GetConnectionProperties();
				foreach (SettingItem item in Properties)
				{
					hashtable.Add(item.GetName(), item);
				}
				if (quoteVendor != null)
				{
					GetPropertiesMessage vendorRequest = new GetPropertiesMessage();
					((IVendor)quoteVendor).SendMessageToVendor(vendorRequest);
					Hashtable hashtable2 = vendorRequest.GetProperties();
					foreach (object key in hashtable2.Keys)
					{
						if (!hashtable.ContainsKey(key))
						{
							hashtable[key] = hashtable2[key];
						}
					}
				}
				hashtable["MultiAsset"] = new SettingItem("MultiAsset", multiAsset, 4, "property.appearance");
				hashtable["OrderTriggerMode"] = new SettingItem("OrderTriggerMode", triggerMode, 0, "property.appearance");
				hashtable["CancelDayOrdersTime"] = new SettingItem("CancelDayOrdersTime", (double)cancelDayOrdersTime.Ticks, 8, "property.appearance");
				propertiesMessage.SetProperties(hashtable);
				return;
			}
			}
			// emulationClock is taken from a start message and set to null for any other forwarded
			// message. After such a message, trading requests answer "No quotes" until the next
			// start. Without a quote vendor the clock is left as it is.
			if (quoteVendor != null)
			{
				((IVendor)quoteVendor).SendMessageToVendor(message);
				if (message is StartEmulationMessage emulationMessage)
				{
					emulationClock = emulationMessage.GetEmulationClock();
				}
				else
				{
					emulationClock = null;
				}
			}
		}

		/// <summary>
		/// Adds the instrument message to the instrument table under its TradableId and renames it
		/// "TEST_INSTRUMENT". A null message is ignored.
		/// </summary>
		private void RegisterTestInstrument(InstrumentMessage instrMessage)
		{
			if (instrMessage != null)
			{
				instruments[instrMessage.TradableId] = instrMessage;
				instrMessage.Name = "TEST_INSTRUMENT";
			}
		}

		public event VendorMessageHandler VendorMessage;

		protected void RaiseVendorMessage(Hashtable message)
		{
			if (VendorMessage != null)
			{
				VendorMessage(this, message);
			}
		}

		private Hashtable GetConnectionProperties()
		{
			Hashtable hashtable = new Hashtable();
			hashtable["pin"] = pin;
			hashtable["sessionId"] = sessionId;
			hashtable["useSSL"] = useSsl;
			hashtable["user"] = userName;
			hashtable["hostName"] = hostName;
			hashtable["timeOut"] = timeOut;
			hashtable["failReason"] = failReason;
			return hashtable;
		}

		bool IEmulatorAccount.MultiAsset
		{
			get
			{
				return multiAsset;
			}
		}

		public bool Connected
		{
			get
			{
				return connected;
			}
			// Setting the value to true raises "requesting" before the change and "completed"
			// after it. Setting it to false changes the flag without raising any connect event.
			// Setting the current value again does nothing.
			set
			{
				if (connected != value)
				{
					if (value)
					{
						connectHandlers?.Invoke(this, ConnectionState.requesting);
					}
					connected = value;
					if (value && connectHandlers != null)
					{
						connectHandlers?.Invoke(this, ConnectionState.completed);
					}
				}
			}
		}

		private event ConnectHandler connectHandlers;

		public event ConnectHandler OnConnect
		{
			add
			{
				connectHandlers += value;
			}
			remove
			{
				if (connectHandlers != null)
				{
					connectHandlers -= value;
				}
			}
		}

		public ConnectResult Reconnect()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// A second call while connected returns success at once. Otherwise it picks the user named
		/// by userName, or builds a new one, then connects the quote vendor and resets the rules
		/// and the instrument table. It then sends the initial messages and the
		/// "finishblocktransfer" property.
		/// </summary>
		public ConnectResult Connect(ConnectionParameters parameters)
		{
			if (Connected)
			{
				return new SuccessConnectResult();
			}
			Connected = true;
			if (UserMap.ContainsKey(userName))
			{
				CurrentUser = UserMap[userName];
			}
			else
			{
				CurrentUser = new EmulatorUser(userName, this);
			}
			if (quoteVendor != null)
			{
				((IVendor)quoteVendor).Connect(parameters);
			}
			instruments = ResetSymbolRules();
			// Code 31 sends nothing. Code 2 sends the instrument table, which the reset just above
			// left empty. Code 14 sends the active user's account.
			PostSystemMessage(31, null, null);
			PostSystemMessage(2, null, null);
			PostSystemMessage(14, null, null);
			PostProperty("finishblocktransfer", true);
			return new SuccessConnectResult();
		}

		private event DisconnectHandler disconnectHandlers;

		public event DisconnectHandler OnDisconnect
		{
			add
			{
				disconnectHandlers += value;
			}
			remove
			{
				if (disconnectHandlers != null)
				{
					disconnectHandlers -= value;
				}
			}
		}

		/// <summary>
		/// Only clears the connected flag. No disconnect handlers are invoked here.
		/// </summary>
		public void Disconnect(DisconnectReason reason)
		{
			Connected = false;
		}

		public bool SupportsHistoryRequests
		{
			get
			{
				return false;
			}
		}

		public ServerConnectionMode Mode
		{
			get
			{
				return mode;
			}
			set
			{
				mode = value;
			}
		}

		/// <summary>
		/// Keeps the rules so that StartEmulation can later switch FUNCTION_SLTP, and passes them
		/// to the quote vendor before adding this emulator's fixed set of feature flags.
		/// </summary>
		public void InitRules(Rules rules)
		{
			serverRules = rules;
			if (quoteVendor != null)
			{
				((IVendor)quoteVendor).InitRules(rules);
			}
			rules.AddGlobalRule("FUNCTION_POSITIONSADMIN", "0");
			rules.AddGlobalRule("FUNCTION_USERSADMIN", "0");
			rules.AddGlobalRule("FUNCTION_LEVEL2", "0");
			rules.AddGlobalRule("FUNCTION_TRADING", "1");
			rules.AddGlobalRule("FUNCTION_CHART", "0");
			rules.AddGlobalRule("FUNCTION_NEWS", "0");
			rules.AddGlobalRule("FUNCTION_BUILDER", "0");
			rules.AddGlobalRule("FUNCTION_BASKET", "0");
			rules.AddGlobalRule("FUNCTION_REPORT", "0");
			rules.AddGlobalRule("FUNCTION_SHOW_ORDERS", "0");
			rules.AddGlobalRule("FUNCTION_SHOW_POSITIONS", "0");
			rules.AddGlobalRule("FUNCTION_ACCOUNTS", "0");
			rules.AddGlobalRule("FUNCTION_SLTP", "0");
			rules.AddGlobalRule("FUNCTION_BINDEDORDERS", "0");
			rules.AddGlobalRule("FUNCTION_ROUTESADMIN", "1");
			rules.AddGlobalRule("FUNCTION_MODIFY_ORDERTYPE", "1");
			rules.AddGlobalRule("FUNCTION_MODIFY_AMOUNT", "1");
			rules.AddGlobalRule("FUNCTION_MODIFY_PRICE", "1");
			rules.AddGlobalRule("FUNCTION_MODIFY_TIF", "1");
			rules.AddGlobalRule("FUNCTION_PARTIAL_CLOSE", "1");
		}

		public bool IsTradingEnabled
		{
			get
			{
				return tradingEnabled;
			}
			set
			{
				tradingEnabled = value;
			}
		}

		/// <summary>
		/// Keeps one listener. A new call replaces the previous one.
		/// </summary>
		public void AddListener(IMessageListener listener)
		{
			this.listener = listener;
		}

		public void RemoveListener(IMessageListener listener)
		{
		}

		private void SendToListener(Message message)
		{
			if (listener != null)
			{
				listener.newMessage(this, message);
			}
		}

		/// <summary>
		/// Sends the messages to the listener one at a time, in array order. Nothing is sent when
		/// no listener is set.
		/// </summary>
		private void SendToListener(Message[] messages)
		{
			if (listener != null)
			{
				Message[] array = messages;
				foreach (Message rowMessage in array)
				{
					listener.newMessage(this, rowMessage);
				}
			}
		}

		bool IEmulatorOrders.SendSystemMessage(int code, EmulatorOrder argument, QuoteHolder quoteHolder)
		{
			return PostSystemMessage(code, argument, quoteHolder);
		}

		/// <summary>
		/// Shares its counter with placed orders and closing orders, so ids from any of these
		/// sources never repeat within one emulator instance.
		/// </summary>
		string IEmulatorOrders.GetFreeOrderID()
		{
			return (++lastOrderId).ToString();
		}

		/// <summary>
		/// Builds the messages for a numeric code and sends them to the listener. The result is
		/// true when the code is known, even when the batch is empty as for code 31. An unknown
		/// code sends nothing and returns false. Codes that read fields of argument need a non-null
		/// order.
		/// </summary>
		private bool PostSystemMessage(int code, EmulatorOrder argument, QuoteHolder quoteHolder)
		{
			Message[] array = new Message[0];
			Quote1Message quoteMessage = ((quoteHolder != null) ? quoteHolder.Quote1 : null);
			QuoteHolder value = null;
			switch (code)
			{
			// Code 2 sends one message per entry of the instrument table. A null table gives an
			// empty batch.
			case 2:
				if (instruments != null)
				{
					array = new Message[instruments.Count];
					int num2 = 0;
					foreach (InstrumentMessage instrumentMessage in instruments.Values)
					{
						array[num2++] = instrumentMessage;
					}
				}
				break;
			case 14:
				array = new Message[1]
				{
					activeUser.AccountMessage
				};
				break;
			// Code 17 reports an open position together with the account. The close fields are set
			// to "-1" and the 1970 epoch, and commission follows the user's fixed or per-volume
			// rule.
			case 17:
			{
				PositionMessage positionMessage = new PositionMessage();
				positionMessage.OperationType = argument.Side;
				double num = argument.Amount;
				positionMessage.Amount = num;
				positionMessage.TradableId = argument.TradableId;
				positionMessage.OpenOrderId = argument.Id;
				positionMessage.PositionId = argument.PositionId;
				positionMessage.OpenPrice = argument.OpenPrice;
				positionMessage.OpenCrossPrice = argument.OpenCrossPrice;
				positionMessage.OpenTime = argument.OpenTime;
				positionMessage.CloseOrderId = "-1";
				positionMessage.CloseTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
				positionMessage.Commission = (activeUser.FixedCommission ? activeUser.Commission : (activeUser.Commission * num));
				// When the order carries stop-loss or take-profit prices, leg ids are built from
				// the position id for each leg whose price is a number, and "-1" otherwise.
				// Without such prices the ids of any attached leg orders are used.
				if (argument.SlTp != null && !argument.SlTp.IsEmpty())
				{
					positionMessage.StopLossLimit = argument.SlTp.StopLossPrice;
					if (!double.IsNaN(positionMessage.StopLossLimit))
					{
						positionMessage.StopLossOrderId = SlTpOrderIds.CreateOrderId(positionMessage.PositionId, stopLoss: true);
					}
					else
					{
						positionMessage.StopLossOrderId = "-1";
					}
					positionMessage.TakeProfitLimit = argument.SlTp.TakeProfitPrice;
					if (!double.IsNaN(positionMessage.TakeProfitLimit))
					{
						positionMessage.TakeProfitOrderId = SlTpOrderIds.CreateOrderId(positionMessage.PositionId, stopLoss: false);
					}
					else
					{
						positionMessage.TakeProfitOrderId = "-1";
					}
				}
				else
				{
					positionMessage.StopLossOrderId = argument.StopLossOrder?.Id ?? "-1";
					positionMessage.TakeProfitOrderId = argument.TakeProfitOrder?.Id ?? "-1";
				}
				positionMessage.Account = argument.Account.AccountId;
				positionMessage.Swaps = argument.Swaps;
				positionMessage.RouteId = -200;
				positionMessage.Comment = argument.Comment;
				positionMessage.ProductType = argument.ProductType;
				array = new Message[2]
				{
					positionMessage,
					activeUser.AccountMessage
				};
				break;
			}
			// Code 18 reports a closed position with its closing order id, price, time, P&L and
			// total commission, followed by the account.
			case 18:
			{
				ClosePositionMessage closePositionMessage = new ClosePositionMessage();
				closePositionMessage.Id = argument.PositionId;
				closePositionMessage.CloseOrderId = argument.Id;
				closePositionMessage.ClosePrice = argument.ClosePrice;
				closePositionMessage.CloseTime = argument.CloseTime;
				closePositionMessage.Pnl = argument.Pnl;
				closePositionMessage.Commission = argument.TotalCommission;
				array = new Message[2]
				{
					closePositionMessage,
					activeUser.AccountMessage
				};
				break;
			}
			// Code 50 reports a trade with a new trade id. A set close price marks a closing
			// trade: the side is flipped and the close price is used. Otherwise the open price is
			// used. The time comes from the quote when one is given.
			case 50:
			{
				TradeMessage tradeMessage = new TradeMessage();
				tradeMessage.AccountId = argument.Account.AccountId;
				tradeMessage.BuySell = argument.Side;
				tradeMessage.Amount = argument.Amount;
				tradeMessage.TradableId = argument.TradableId;
				tradeMessage.ExtId = "";
				tradeMessage.TradeId = (++lastTradeId).ToString();
				tradeMessage.OrderId = argument.Id;
				tradeMessage.Price = (double.IsNaN(argument.ClosePrice) ? argument.OpenPrice : argument.ClosePrice);
				tradeMessage.OrderType = argument.OrderType;
				if (!double.IsNaN(argument.ClosePrice))
				{
					tradeMessage.BuySell = ((tradeMessage.BuySell != 10000) ? 10000 : 10001);
				}
				tradeMessage.Time = argument.OpenTime;
				if (quoteMessage != null)
				{
					tradeMessage.Time = ((QuoteMessage)quoteMessage).cTime;
				}
				// P&L is attached and the trade is flagged as closing for a close, for a
				// margin-netting instrument, and for any trade in multi-asset mode.
				if (!double.IsNaN(argument.ClosePrice) || (argument.Instrument != null && argument.Instrument.TradingPositionType == TradingPositionType.MarginNetting) || multiAsset)
				{
					tradeMessage.PnL = argument.Pnl;
					tradeMessage.IsClosing = true;
				}
				tradeMessage.Comission = Math.Abs(argument.CloseCommission);
				tradeMessage.PositionID = argument.PositionId;
				tradeMessage.PositionSide = argument.PositionSide;
				tradeMessage.LastPositionAmount = argument.RemainingAmount;
				tradeMessage.OpenCrossPrise = argument.OpenCrossPrice;
				tradeMessage.RouteId = -200;
				tradeMessage.ProductType = argument.ProductType;
				array = new Message[1]
				{
					tradeMessage
				};
				break;
			}
			// Code 27 reports the order's current state. A TRIGGERED order is shown as fully
			// filled. Type 10073 shows its stop price. Types 10033 and 10076 show both the limit
			// and the stop price. Other types show the limit price.
			case 27:
			{
				OpenOrderMessage openOrderMessage = new OpenOrderMessage();
				openOrderMessage.OrderNumber = argument.Id;
				openOrderMessage.OrderType = argument.OrderType;
				openOrderMessage.BuySell = argument.Side;
				openOrderMessage.Quantity = argument.Amount;
				if (argument.Status == OrderStatus.TRIGGERED)
				{
					openOrderMessage.SharesFilled = argument.Amount;
				}
				openOrderMessage.TradableId = argument.TradableId;
				if (argument.OrderType == 10073)
				{
					openOrderMessage.Price = argument.StopPrice;
				}
				else if (argument.OrderType != 10033 && argument.OrderType != 10076)
				{
					openOrderMessage.Price = argument.Price;
				}
				else
				{
					openOrderMessage.Price = argument.Price;
					openOrderMessage.StopLimit = argument.StopPrice;
				}
				if (argument.SlTp != null)
				{
					openOrderMessage.StopLossPriceValue = argument.SlTp.StopLossPrice;
					openOrderMessage.StopLossPriceType = argument.SlTp.StopLossPriceType;
					openOrderMessage.StopLossLimitPriceValue = argument.SlTp.StopLossLimitPrice;
					openOrderMessage.TakeProfitPriceValue = argument.SlTp.TakeProfitPrice;
					openOrderMessage.TakeProfitPriceType = argument.SlTp.TakeProfitPriceType;
				}
				if (argument.ExpireTime > DateTime.MinValue)
				{
					openOrderMessage.ExpireTime = argument.ExpireTime;
				}
				openOrderMessage.TimeInForce = argument.TimeInForce;
				openOrderMessage.BoundToOrderId = argument.BoundToOrderId;
				openOrderMessage.UTCDateTime = argument.OpenTime;
				openOrderMessage.LastUpdateTime = ((quoteMessage != null) ? quoteMessage.cTime : openOrderMessage.UTCDateTime);
				openOrderMessage.Account = argument.Account.AccountId;
				openOrderMessage.Token = "-1";
				openOrderMessage.Comment = argument.Comment;
				openOrderMessage.OrderStatus = argument.Status;
				openOrderMessage.PositionId = argument.PositionId;
				// Stop-loss and take-profit ids recognised by SlTpOrderIds are sent as inactive.
				// All other ids are sent as active.
				openOrderMessage.Active = !SlTpOrderIds.TryParse(argument.Id, out _, out _);
				openOrderMessage.RouteID = -200;
				openOrderMessage.Replaceable = true;
				openOrderMessage.ProductType = argument.ProductType;
				openOrderMessage.ExecutionType = OrderStatusConverter.ToExecutionType(argument.Status);
				array = new Message[1]
				{
					openOrderMessage
				};
				break;
			}
			// Code 26 reports a removed order. When a quote is given, the stored quote for the
			// order's symbol takes its place if one exists. Without any quote the order's close
			// time is used.
			case 26:
			{
				OrderDialogMessage orderDialogMessage = new OrderDialogMessage();
				orderDialogMessage.Code = 26;
				orderDialogMessage.DialogId = 19940501;
				orderDialogMessage.OrderId = argument.Id;
				orderDialogMessage.Price = argument.Price;
				orderDialogMessage.BoundToOrderId = argument.BoundToOrderId;
				orderDialogMessage.OrderType = argument.OrderType;
				orderDialogMessage.ProductType = argument.ProductType;
				if (quoteMessage != null && quotes.TryGetValue(argument.Symbol, out value) && value != null)
				{
					quoteMessage = value.Quote1;
				}
				orderDialogMessage.CancelTime = (orderDialogMessage.CloseTime = ((quoteMessage != null) ? quoteMessage.cTime : argument.CloseTime));
				array = new Message[1]
				{
					orderDialogMessage
				};
				break;
			}
			// Code 106 writes an order-history entry. The time comes from the quote when one is
			// given, otherwise from the order's open time. Type 10073 records its stop price as
			// the price.
			case 106:
			{
				OrderHistoryMessage orderMessage = new OrderHistoryMessage();
				orderMessage.SetAccount(argument.Account.AccountId);
				orderMessage.TradableId = argument.TradableId;
				orderMessage.Status = argument.Status;
				orderMessage.SetExecutionType(OrderStatusConverter.ToExecutionType(argument.Status));
				orderMessage.SetTime((quoteMessage != null) ? quoteMessage.cTime : argument.OpenTime);
				orderMessage.SetSide(argument.Side);
				orderMessage.SetOrderId(argument.Id);
				orderMessage.SetOrderType(argument.OrderType);
				orderMessage.SetActive(true);
				orderMessage.SetBoundToOrderId(argument.BoundToOrderId);
				if (argument.OrderType == 10073)
				{
					orderMessage.SetPrice(argument.StopPrice);
				}
				else
				{
					orderMessage.SetPrice(argument.Price);
					orderMessage.SetStopPrice(argument.StopPrice);
				}
				orderMessage.SetQuantity(argument.Amount);
				orderMessage.RouteId = -200;
				orderMessage.SetTimeInForce(argument.TimeInForce);
				orderMessage.SetLastUpdateTime((quoteMessage != null) ? quoteMessage.cTime : orderMessage.GetTime());
				orderMessage.ProductType = argument.ProductType;
				array = new Message[1]
				{
					orderMessage
				};
				break;
			}
			// Codes 10072 and 10071 build inactive history entries for a stop-loss or take-profit
			// leg of the order. The leg has an id derived from the order id, the opposite side,
			// and the order's open price.
			case 10072:
			{
				OrderHistoryMessage stopLossMessage = new OrderHistoryMessage();
				stopLossMessage.SetOrderId(SlTpOrderIds.CreateOrderId(argument.Id, stopLoss: true));
				stopLossMessage.SetOrderType(10072);
				stopLossMessage.SetBoundToOrderId(argument.Id);
				stopLossMessage.SetPrice(argument.OpenPrice);
				stopLossMessage.SetActive(false);
				stopLossMessage.Status = argument.Status;
				stopLossMessage.SetExecutionType(OrderStatusConverter.ToExecutionType(argument.Status));
				stopLossMessage.SetSide((argument.Side == 10000) ? 10001 : 10000);
				stopLossMessage.SetAccount(argument.Account.AccountId);
				stopLossMessage.TradableId = argument.TradableId;
				stopLossMessage.SetTime(argument.OpenTime);
				stopLossMessage.SetQuantity(argument.Amount);
				stopLossMessage.RouteId = -200;
				stopLossMessage.SetTimeInForce(argument.TimeInForce);
				stopLossMessage.SetLastUpdateTime((quoteMessage != null) ? quoteMessage.cTime : stopLossMessage.GetTime());
				stopLossMessage.ProductType = argument.ProductType;
				array = new Message[1]
				{
					stopLossMessage
				};
				break;
			}
			case 10071:
			{
				OrderHistoryMessage takeProfitMessage = new OrderHistoryMessage();
				takeProfitMessage.SetOrderId(SlTpOrderIds.CreateOrderId(argument.Id, stopLoss: false));
				takeProfitMessage.SetOrderType(10071);
				takeProfitMessage.SetBoundToOrderId(argument.Id);
				takeProfitMessage.SetPrice(argument.OpenPrice);
				takeProfitMessage.SetActive(false);
				takeProfitMessage.Status = argument.Status;
				takeProfitMessage.SetExecutionType(OrderStatusConverter.ToExecutionType(argument.Status));
				takeProfitMessage.SetSide((argument.Side == 10000) ? 10001 : 10000);
				takeProfitMessage.SetAccount(argument.Account.AccountId);
				takeProfitMessage.TradableId = argument.TradableId;
				takeProfitMessage.SetTime(argument.OpenTime);
				takeProfitMessage.SetQuantity(argument.Amount);
				takeProfitMessage.RouteId = -200;
				takeProfitMessage.SetTimeInForce(argument.TimeInForce);
				takeProfitMessage.SetLastUpdateTime((quoteMessage != null) ? quoteMessage.cTime : takeProfitMessage.GetTime());
				takeProfitMessage.ProductType = argument.ProductType;
				array = new Message[1]
				{
					takeProfitMessage
				};
				break;
			}
			case 31:
				break;
			default:
				return false;
			}
			SendToListener(array);
			return true;
		}

		/// <summary>
		/// value must not be null, because ToString is called on it.
		/// </summary>
		private void PostProperty(string property, object value)
		{
			ServerPropertyMessage propertyMessage = new ServerPropertyMessage();
			propertyMessage.PropertyName = property;
			propertyMessage.PropertyValue = value.ToString();
			SendToListener(propertyMessage);
		}

		public event MessageSndRcvHandler OnMessageSndRcv;

		/// <summary>
		/// Exposes a single setting, the users table, which is rebuilt from UserProperties on each
		/// read.
		/// </summary>
		public ArrayList Properties
		{
			get
			{
				return new ArrayList
				{
					new SettingItem(usersPropertyName, UserProperties, 52, usersPropertyName)
				};
			}
		}

		/// <summary>
		/// Applies each recognised setting that is present and leaves the others unchanged. Because
		/// the casts are direct, a value of the wrong type throws. The first call also starts the
		/// balance thread.
		/// </summary>
		public void callBack(ArrayList props)
		{
			modellingScheme = (SettingItem.GetValueByName(props, "Modelling shema", "") as string);
			SettingItem item = SettingItem.FindByName(props, usersPropertyName);
			if (item != null && item.GetValue() != null && item.GetValue() is Hashtable)
			{
				UserProperties = (Hashtable)item.GetValue();
			}
			item = SettingItem.FindByName(props, "OrderTriggerMode");
			if (item != null && item.GetValue() != null)
			{
				triggerMode = (EmulatorSettings.TriggerMode)(int)item.GetValue();
			}
			item = SettingItem.FindByName(props, "CancelDayOrdersTime");
			if (item != null && item.GetValue() != null)
			{
				// Accepts either a TimeSpan or a tick count stored as a double. That time of day
				// on today's date is converted to UTC, and only the UTC time of day is kept for
				// day-order expiry.
				TimeSpan timeSpan = ((!(item.GetValue() is TimeSpan)) ? new TimeSpan((long)(double)item.GetValue()) : ((TimeSpan)item.GetValue()));
				DateTime dateTime = Utils.GetCurrentTime();
				DateTime dateTime2 = TradingCore.GetCurrent().GetTimeConverter().ConvertToUtc(new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds), TradingCore.GetCurrent().Cache.DCache, false);
				cancelDayOrdersTime = new TimeSpan(dateTime2.Hour, dateTime2.Minute, dateTime2.Second);
			}
			item = SettingItem.FindByName(props, "MultiAsset");
			if (item != null && item.GetValue() != null)
			{
				multiAsset = (bool)item.GetValue();
			}
			SettingItem setting = SettingItem.FindByName(props, "user");
			if (setting != null)
			{
				userName = (string)setting.GetValue();
			}
			setting = SettingItem.FindByName(props, "pin");
			if (setting != null)
			{
				pin = (string)setting.GetValue();
			}
			setting = SettingItem.FindByName(props, "sessionId");
			if (setting != null)
			{
				sessionId = (string)setting.GetValue();
			}
			setting = SettingItem.FindByName(props, "symbols");
			if (setting != null)
			{
				symbols = (string[])setting.GetValue();
			}
			setting = SettingItem.FindByName(props, "useSSL");
			if (setting != null)
			{
				useSsl = (bool)setting.GetValue();
			}
			setting = SettingItem.FindByName(props, "hostName");
			if (setting != null)
			{
				hostName = (string)setting.GetValue();
			}
			setting = SettingItem.FindByName(props, "timeOut");
			if (setting != null)
			{
				timeOut = Convert.ToInt32(setting.GetValue());
			}
			// The balance thread is started once. Later calls find balanceThread set and leave it
			// running.
			if (balanceThread == null)
			{
				balanceThread = ThreadHelper.StartThread(UpdateBalancesLoop);
				balanceThread.Name = "TradeServerEmulator.UpdateBalances";
			}
		}

		/// <summary>
		/// Sets the tag name that LoadServerProperties looks for in the properties file.
		/// </summary>
		static TradeServerEmulator()
		{
			serverPropertiesTag = "ServerProperties";
		}
	}
}
