using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using __n112e61be51151b9c10de1d92;
using __n207e792794091da86ed3932c;
using __n2b8b3ae9539348712c3a0c33;
using __n6b285dcbf5f9f87339b269a9;
using __n703841a823fdae69c88b983d;
using __n7af3a0905d874f57980a2ecd;
using __n9b574e27f77b69376fe2dcdc;
using __nb658466b54e24ecd5f55c040;
using __nc23de058c30d2611e4befb1a;
using __nc3ca25a93c7434f8a9ab41bd;
using __nd596eed6f1bc0f401cc30047;
using __ne1a24fb2e9198b156805c214;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons.connection;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using q;
using r;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Orders;
using LorbeVik.Cache.Routes;
using LorbeVik.Connection;
using TriggerMode = __ne1a24fb2e9198b156805c214.__n94bdddab7c72a99f8a2f5ccd.UQ8B;

namespace App.Trading.Calc
{
	
	internal partial class TradeServerEmulator : __nf3658d2063ab51b3ec72ab1d, __neba1e2d4983edcd39b9924aa, DataStream, IDisposable, __n6c66a1ef5be5fc47f53e59b5, __n3440b4e1bd7de33941aeb21e, __n56a089945ee7bc73cab661f2, qi, qh, __ne9f06c86db83b067d53159ae
	{
		
		/// <summary>
		/// Drops every pending order, position and stored quote holder so trading restarts from an
		/// empty book. It is called when quote-base settings change. orderCounter and tradeCounter
		/// are left alone, so ids issued after a reset keep rising from where they were.
		/// </summary>
		protected void ClearCaches()
		{
			ordersById.Clear();
			positions.Clear();
			quoteHolders.Clear();
		}

		/// <summary>
		/// Lets collaborators stop the balance loop: while this is true, UpdateBalancesLoop only
		/// sleeps. The constructor starts it as true, and a PAUSE_MOVE_DATA message sets it to true
		/// again.
		/// </summary>
		bool qi.PauseUpdateBalance
		{
			get
			{
				return pauseUpdateBalance;
			}
			set
			{
				pauseUpdateBalance = value;
			}
		}

		/// <summary>
		/// Runs on the thread created by the first callBack and never returns by itself; Dispose
		/// aborts that thread. While paused or in multi-asset mode it polls every 200 ms. Otherwise
		/// it recomputes the balance from the newest quote holder every 10 ms. Any exception from
		/// RecalculateBalance is swallowed, so a bad quote cannot end the loop.
		/// </summary>
		private void UpdateBalancesLoop(object state)
		{
			for (;;)
			{
				if (pauseUpdateBalance || multiAsset)
				{
					Thread.Sleep(200);
				}
				else
				{
					try
					{
						// lastQuoteHolder is written by OnQuoteUpdate on another thread and stays
						// null until the first quote that has both parts arrives.
						if (lastQuoteHolder != null)
						{
							RecalculateBalance(lastQuoteHolder);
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
		/// Protected, so outside code reaches the object through Instance. It starts with balance
		/// updates paused, day orders cut off at 16:00, fixed local connection values and empty
		/// order, position and quote-holder stores. The rollback router and the order processor
		/// each receive this object, so they can call back through the qh and qi interfaces it
		/// implements.
		/// </summary>
		protected TradeServerEmulator()
		{
			pauseUpdateBalance = true;
			dayOrdersCancelTime = new TimeSpan(16, 0, 0);
			failReason = __n7bfd21e4f5613e399097d9f1.__n26c95e9aacd01c8c413fba40("connect.connection.ok");
			pin = "0";
			sessionId = "0";
			userName = __nfc1417e02c9e663ed841303f.__n8fa540d0ff808b45f0f5a743;
			hostName = "localhost";
			timeOutSeconds = 50000;
			autoReconnect = true;
			modelPropertyName = "Users";
			orderCounter = 0;
			tradeCounter = 0;
			usersByName = new Dictionary<string, AccountSettings>();
			instrumentMessages = new Hashtable();
			ordersById = new ConcurrentDictionary<string, ql>();
			positions = new List<ql>();
			quoteHolders = new Dictionary<string, __nd3240abc7e7d81272319aa09>();
			rollbackRouter = new pr(this);
			orderProcessor = new pl(this);
		}

		public string VendorName
		{
			get
			{
				return vendorName;
			}
		}

		/// <summary>
		/// Reads the server-properties file at the path returned by __n683e5bee92d118d7adf2108c, if
		/// that file exists. Each child of the first ServerProperties element becomes a
		/// PropertyItem, and the whole list is applied through callBack. A missing file, or one
		/// without that element, changes nothing, because XmlNodeList returns null for an index
		/// that is out of range. The null XmlResolver keeps the document from loading external
		/// entities or DTDs.
		/// </summary>
		public void LoadServerProperties()
		{
			string text = __n683e5bee92d118d7adf2108c.__n5e9b44c8e4e56c32fa74c381();
			if (!File.Exists(text))
			{
				return;
			}
			ArrayList arrayList = new ArrayList();
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			xmlDocument.Load(text);
			XmlNode xmlNode = xmlDocument.GetElementsByTagName(ServerPropertiesTag)[0];
			if (xmlNode != null)
			{
				foreach (XmlNode childNode in xmlNode.ChildNodes)
				{
					arrayList.Add(new PropertyItem(childNode));
				}
				callBack(arrayList);
			}
		}

		/// <summary>
		/// Creates the single object lazily, names its vendor after the METASTOCK_MODELLING route
		/// and wraps a new IxmevoHistoryProcessor as the vendor connection. Dispose resets instance
		/// to null, so the next access builds a fresh object with empty stores.
		/// </summary>
		public static TradeServerEmulator Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new TradeServerEmulator();
					instance.vendorName = RouteNames.METASTOCK_MODELLING.ToString();
					instance.vendorConnection = new IxmevoHistoryProcessor();
				}
				return instance;
			}
		}

		/// <summary>
		/// Tears down in order: stops the balance thread, disconnects this object if connected,
		/// disconnects the vendor, then clears the static instance.
		/// </summary>
		public void Dispose()
		{
			if (balanceUpdateThread != null)
			{
				balanceUpdateThread.Abort();
				balanceUpdateThread = null;
			}
			if (Connected)
			{
				Disconnect(DisconnectReason.FROM_SERVER);
			}
			if (vendorConnection != null)
			{
				((DataStream)vendorConnection).Disconnect(DisconnectReason.FROM_SERVER);
			}
			vendorConnection = null;
			instance = null;
		}

		internal Dictionary<string, AccountSettings> Users
		{
			get
			{
				return usersByName;
			}
		}

		/// <summary>
		/// The getter builds a new table on every call: "__INIT__" maps to the default properties,
		/// and each user's login maps to that user's properties. The setter skips "__INIT__" and
		/// applies every other entry, which must be an ArrayList or the cast throws. A known login
		/// updates the existing AccountSettings; an unknown one gets a new AccountSettings built
		/// with this object and then given the list.
		/// </summary>
		internal Hashtable UserProperties
		{
			get
			{
				Hashtable hashtable = new Hashtable();
				hashtable["__INIT__"] = AccountSettings.DefaultProperties;
				foreach (AccountSettings accountSettings in Users.Values)
				{
					hashtable[accountSettings.Login] = accountSettings.Properties;
				}
				return hashtable;
			}
			set
			{
				foreach (string text in value.Keys)
				{
					if (!(text == "__INIT__"))
					{
						if (usersByName.ContainsKey(text))
						{
							usersByName[text].callBack((ArrayList)value[text]);
						}
						else
						{
							AccountSettings accountSettings = new AccountSettings(text, this);
							accountSettings.callBack((ArrayList)value[text]);
						}
					}
				}
			}
		}

		private AccountSettings CurrentUser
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

		AccountSettings qi.ActiveUser
		{
			get
			{
				return activeUser;
			}
		}

		/// <summary>
		/// True when no modelling schema is set, or when the trade size is at most 1.0. For
		/// example, size 0.5 gives true, while size 3 with a schema set gives false.
		/// </summary>
		private bool IsSmallQuote(Quote3Message lastQuote)
		{
			return string.IsNullOrEmpty(modellingSchema) || lastQuote.Size <= 1.0;
		}

		ConcurrentDictionary<string, ql> qh.Orders
		{
			get
			{
				return ordersById;
			}
		}

		List<ql> qi.Positions
		{
			get
			{
				return positions;
			}
		}

		/// <summary>
		/// Entry point for each quote. Holders that lack either quote part are ignored. The holder
		/// that keeps state is the pinned holder when one is set; otherwise it is the entry in
		/// quoteHolders for the instrument, created the first time that instrument is seen. On a
		/// new-day quote it builds three day bars, books swaps on the positions and zeroes the
		/// daily asset figures. It then saves the new quotes into the stored holder, runs pending
		/// orders through CheckOrders and tests each position's stop-loss and take-profit orders.
		/// </summary>
		public void OnQuoteUpdate(__nd3240abc7e7d81272319aa09 quoteHolder)
		{
			Quote1Message quote1Message = ((quoteHolder != null) ? quoteHolder.__n7f1be1863e2527cf4c9763e7 : null);
			Quote3Message quote3Message = ((quoteHolder != null) ? quoteHolder.__n7da0c913457a0445c34130e7 : null);
			if (quote1Message == null || quote3Message == null)
			{
				return;
			}
			InstrumentDescription instrumentDescription = quote1Message.quoteAdditionalInfo.InstrumentDescription;
			// Recorded as soon as both parts are present. The balance loop, and the quote-time
			// notice sent by the request methods, both read this holder.
			lastQuoteHolder = quoteHolder;
			// When a holder is pinned, every instrument shares it, and quoteHolders is neither
			// read nor filled here.
			__nd3240abc7e7d81272319aa09 storedHolder = pinnedQuoteHolder;
			if (storedHolder == null)
			{
				quoteHolders.TryGetValue(instrumentDescription.InstrumentName, out storedHolder);
				if (storedHolder == null)
				{
					storedHolder = new __nd3240abc7e7d81272319aa09(quote1Message, quote3Message);
					quoteHolders[instrumentDescription.InstrumentName] = storedHolder;
				}
			}
			// The previous ask, bid and last price are read from storedHolder before it is
			// overwritten further down, so the new bars can carry the prior values.
			if (quote1Message.quoteAdditionalInfo.NewDayQuote)
			{
				// esu takes priority over the lookup by TradableId. Bars are built only if one of
				// the two gives an InstrumentMessage.
				InstrumentMessage instrumentMessage = esu;
				if (instrumentMessage == null)
				{
					instrumentMessage = (instrumentMessages[instrumentDescription.TradableId] as InstrumentMessage);
				}
				if (instrumentMessage != null)
				{
					double ask = quote1Message.Ask;
					double bid = quote1Message.Bid;
					double price = quote3Message.Price;
					// NaN is kept for any previous value whose quote part is missing from the
					// stored holder.
					double previousAsk = double.NaN;
					double previousBid = double.NaN;
					double previousPrice = double.NaN;
					if (storedHolder != null)
					{
						Quote1Message previousQuote1 = storedHolder.__n7f1be1863e2527cf4c9763e7;
						Quote3Message previousQuote3 = storedHolder.__n7da0c913457a0445c34130e7;
						previousAsk = ((previousQuote1 != null) ? previousQuote1.Ask : double.NaN);
						previousBid = ((previousQuote1 != null) ? previousQuote1.Bid : double.NaN);
						previousPrice = ((previousQuote3 != null) ? previousQuote3.Price : double.NaN);
					}
					// The three bars, of types 4, 1000 and 1, are seeded from the last price, the
					// ask and the bid. Open, high and low all equal the current value and volume
					// starts at 0. PreviousClosePrice ends up holding the stored previous value,
					// because its second assignment replaces the first.
					InstrumentDayBarMessage lastBar = new InstrumentDayBarMessage();
					lastBar.TradableId = quote1Message.TradableId;
					lastBar.QuoteRouteId = quote1Message.QuoteRouteId;
					lastBar.InstrumentBarType = 4;
					lastBar.PreviousClosePrice = new double?(price);
					lastBar.High = new double?(price);
					lastBar.Low = new double?(price);
					lastBar.Open = new double?(price);
					lastBar.Volume = new double?(0.0);
					lastBar.PreviousClosePrice = new double?(previousPrice);
					InstrumentDayBarMessage askBar = new InstrumentDayBarMessage();
					askBar.TradableId = quote1Message.TradableId;
					askBar.QuoteRouteId = quote1Message.QuoteRouteId;
					askBar.InstrumentBarType = 1000;
					askBar.PreviousClosePrice = new double?(ask);
					askBar.High = new double?(ask);
					askBar.Low = new double?(ask);
					askBar.Open = new double?(ask);
					askBar.Volume = new double?(0.0);
					askBar.PreviousClosePrice = new double?(previousAsk);
					InstrumentDayBarMessage bidBar = new InstrumentDayBarMessage();
					bidBar.TradableId = quote1Message.TradableId;
					bidBar.QuoteRouteId = quote1Message.QuoteRouteId;
					bidBar.InstrumentBarType = 1;
					bidBar.PreviousClosePrice = new double?(bid);
					bidBar.High = new double?(bid);
					bidBar.Low = new double?(bid);
					bidBar.Open = new double?(bid);
					bidBar.Volume = new double?(0.0);
					bidBar.PreviousClosePrice = new double?(previousBid);
					// The bars are attached to the incoming holder, which is not always the same
					// object as storedHolder.
					quoteHolder.__n662e54bfef67de7e3d1f8f11 = new List<InstrumentDayBarMessage>
					{
						lastBar,
						askBar,
						bidBar
					};
				}
				// Daily swap per position. SwapBuy is used when evx is 10000 and SwapSell
				// otherwise, then scaled by the swap type. CURRENCY multiplies by evr. PERCENTAGE
				// multiplies by bid or ask, evr, ewq and the cross price, then divides by 36500.
				// POINT multiplies by point size, evr, ewq and the cross price. For example,
				// PERCENTAGE with rate 2, bid 100, evr 1, ewq 1000 and cross 1 gives 200000 /
				// 36500 ≈ 5.48 added to ews.
				if (positions.Count > 0)
				{
					foreach (ql position in positions)
					{
						SwapType swapType = position.ewp.SwapType;
						double swap = ((position.evx == 10000) ? position.ewp.SwapBuy : position.ewp.SwapSell);
						if (swap != 0.0)
						{
							if (swapType == SwapType.CURRENCY)
							{
								swap *= position.evr;
							}
							else if (swapType == SwapType.PERCENTAGE)
							{
								swap *= ((position.evx == 10000) ? quote1Message.Bid : quote1Message.Ask) * position.evr * position.ewq * quote1Message.quoteAdditionalInfo.CrossPrice / 36500.0;
							}
							else
							{
								// Zero rates and swap types outside these three are skipped, so no
								// POSITION_CHANGED is posted for them.
								if (swapType != SwapType.POINT)
								{
									continue;
								}
								swap *= position.ewp.PointSize * position.evr * position.ewq * quote1Message.quoteAdditionalInfo.CrossPrice;
							}
							position.ews += swap;
							PostSystemMessage(__naa85be9cad1e8c0594a3c461.POSITION_CHANGED, position, quoteHolder);
						}
					}
				}
				// Each of the active user's asset entries has its four daily figures set back to
				// zero at the day boundary. ClosePositionInternal later adds closed lots, trade
				// counts, commission and profit to the first entry.
				List<AssetEntry> assetEntries = activeUser.erp;
				for (int j = 0; j < assetEntries.Count; j++)
				{
					AssetEntry assetEntry = assetEntries[j];
					assetEntry.__n6a9ac504b268fc42170cbde4(new double?(0.0));
					assetEntry.__nb112e7c084265f90ae759f2f(new double?(0.0));
					assetEntry.__n3d12bb6ab8ff189fb60e69fd(new int?(0));
					assetEntry.__n51cb2352b5877c496e60a514(new double?(0.0));
				}
			}
			// Stored only after the new-day block has read the previous values from this holder.
			storedHolder.__n7f1be1863e2527cf4c9763e7 = quote1Message;
			storedHolder.__n7da0c913457a0445c34130e7 = quote3Message;
			// CheckOrders processes only orders on this instrument, unless a holder is pinned.
			if (ordersById.Count > 0)
			{
				CheckOrders(instrumentDescription.InstrumentName, quoteHolder);
			}
			// Checks the stop-loss held in ewd and the take-profit held in ewe. A long (evx 10000)
			// stops when the price falls to ewd.evt or below, and takes profit when it rises to
			// ewe.evs or above; a short mirrors both. With USE_LAST and a positive last price, the
			// last trade price is compared; otherwise bid is used for longs and ask for shorts.
			// Example: a long with ewd.evt 99.5 and bid 99.4 fires its stop.
			if (positions.Count > 0)
			{
				for (int k = 0; k < positions.Count; k++)
				{
					ql position = positions[k];
					// Without a pinned holder, only positions on this quote's instrument are
					// checked; with one, all positions are.
					if (!(pinnedQuoteHolder == null && position.evo != instrumentDescription.InstrumentName))
					{
						bool isBuy = position.evx == 10000;
						bool triggered = false;
						if (position.ewd != null)
						{
							if (orderTriggerMode == TriggerMode.USE_LAST && quote3Message != null && !double.IsNaN(quote3Message.Price) && quote3Message.Price > 0.0)
							{
								triggered = (isBuy ? (quote3Message.Price <= position.ewd.evt) : (quote3Message.Price >= position.ewd.evt));
							}
							else
							{
								triggered = (isBuy ? (quote1Message.Bid <= position.ewd.evt) : (quote1Message.Ask >= position.ewd.evt));
							}
							if (triggered)
							{
								position.ewd.ewr = OrderStatus.FILLED;
								PostSystemMessage(__naa85be9cad1e8c0594a3c461.ORDER_UPDATED, position.ewd, quoteHolder);
								PostSystemMessage(__naa85be9cad1e8c0594a3c461.ORDER_EXECUTED, position.ewd, quoteHolder);
							}
						}
						// The take-profit is tested only when the stop-loss did not fire, so at
						// most one leg is reported as filled per quote.
						if (position.ewe != null && !triggered)
						{
							if (orderTriggerMode == TriggerMode.USE_LAST && quote3Message != null && !double.IsNaN(quote3Message.Price) && quote3Message.Price > 0.0)
							{
								triggered = (isBuy ? (quote3Message.Price >= position.ewe.evs) : (quote3Message.Price <= position.ewe.evs));
							}
							else
							{
								triggered = (isBuy ? (quote1Message.Bid >= position.ewe.evs) : (quote1Message.Ask <= position.ewe.evs));
							}
							if (triggered)
							{
								position.ewe.ewr = OrderStatus.FILLED;
								PostSystemMessage(__naa85be9cad1e8c0594a3c461.ORDER_UPDATED, position.ewe, quoteHolder);
								PostSystemMessage(__naa85be9cad1e8c0594a3c461.ORDER_EXECUTED, position.ewe, quoteHolder);
							}
						}
						// The position is closed in full at this quote, which removes it from
						// positions. k is therefore stepped back so the element that shifted into
						// this slot is still visited.
						if (triggered)
						{
							ClosePositionInternal(position, -1.0, quoteHolder, null);
							k--;
						}
					}
				}
			}
		}

		/// <summary>
		/// For order type 10031, the trigger is offset from the live quote: bid minus offset when
		/// evx is 10000, ask plus offset otherwise. For other types it is offset from the order's
		/// own evs. Example: evx 10000, type 10031, bid 1.2000, offset 0.0050 gives 1.1950. A sell
		/// of another type with evs 1.3000 gives 1.3050.
		/// </summary>
		internal static double CalculateTriggerPrice(ql order, Quote1Message lastQuote, double offset)
		{
			double num = 0.0;
			if (order.evv == 10031)
			{
				num = ((order.evx == 10000) ? (lastQuote.Bid - offset) : (lastQuote.Ask + offset));
			}
			else
			{
				num = ((order.evx == 10000) ? (order.evs - offset) : (order.evs + offset));
			}
			return num;
		}

		/// <summary>
		/// Reports the same flag as IsEmptyBalance. RecalculateBalance sets it once equity is at or
		/// below zero, and only a QUOTE_BASE_SETTINGS_CHANGED message clears it.
		/// </summary>
		bool qi.IsUnderMarginCall
		{
			get
			{
				return isEmptyBalance;
			}
		}

		public bool IsEmptyBalance
		{
			get
			{
				return isEmptyBalance;
			}
		}

		/// <summary>
		/// Returns 0 before Connect has assigned a user. Otherwise returns the user's erk, which is
		/// also the percentage used for balanceLimit in SendMessageToVendor.
		/// </summary>
		public int ActiveUserLeverage
		{
			get
			{
				if (activeUser == null)
				{
					return 0;
				}
				return activeUser.erk;
			}
		}

		/// <summary>
		/// With no holder passed, it falls back to the stored holder for the symbol and returns
		/// unless both quote parts are present. Orders are then processed concurrently with PLINQ
		/// ForAll, so ProcessOrder and everything it calls may run on several threads at once.
		/// ConcurrentDictionary.Values is a snapshot, so orders cancelled during processing do not
		/// disturb the enumeration.
		/// </summary>
		private void CheckOrders(string symbol, __nd3240abc7e7d81272319aa09 quoteHolder)
		{
			if (quoteHolder == null)
			{
				__nd3240abc7e7d81272319aa09 storedHolder = null;
				quoteHolders.TryGetValue(symbol, out storedHolder);
				if (storedHolder == null || storedHolder.__n7f1be1863e2527cf4c9763e7 == null || storedHolder.__n7da0c913457a0445c34130e7 == null)
				{
					return;
				}
				quoteHolder = storedHolder;
			}
			ordersById.Values.AsParallel<ql>().ForAll(order => ProcessOrder(order, symbol, quoteHolder, null));
		}

		/// <summary>
		/// Skips orders on other instruments unless a holder is pinned. An order whose expiry ewb
		/// is earlier than the quote time is cancelled, except that time-in-force 10010 and 11000
		/// never expire in USE_LAST mode. For example, an order expiring at 16:00 is cancelled by
		/// the first quote stamped after 16:00. Surviving orders are passed to the rollback router,
		/// and its ps result goes, with the order, quote, trigger mode and optional callback, to
		/// the order processor.
		/// </summary>
		private void ProcessOrder(ql order, string symbol, __nd3240abc7e7d81272319aa09 quoteHolder, Action onOrderChecked = null)
		{
			if (pinnedQuoteHolder == null && order.evo != symbol)
			{
				return;
			}
			if (!((order.evu == 10010 || order.evu == 11000) && orderTriggerMode == TriggerMode.USE_LAST) && order.ewb < quoteHolder.__n7f1be1863e2527cf4c9763e7.cTime)
			{
				CancelOrderInternal(order.ewf, quoteHolder, null);
				return;
			}
			ps eventArgs = rollbackRouter.__nfbf8313c6e542a93ddc481db(new pt
			{
				enq = order,
				enr = quoteHolder,
				ens = orderTriggerMode
			});
			orderProcessor.__n1a4847ab647ae06113d3b4cd(new pm
			{
				ena = order,
				enb = quoteHolder,
				emz = eventArgs,
				enc = orderTriggerMode,
				gal = onOrderChecked
			});
		}

		/// <summary>
		/// Computes equity as the stored balance erf plus each position's profit. Positions on the
		/// quote's instrument are revalued from this quote, which also refreshes their ewu; the
		/// others contribute their last ewu. Example: erf 10000, a position here now up 120.5 and
		/// another with ewu −30 gives erg 10090.5. With no quote1, erg simply becomes erf. Nothing
		/// runs once the balance is flagged empty.
		/// </summary>
		private void RecalculateBalance(__nd3240abc7e7d81272319aa09 quoteHolder)
		{
			if (isEmptyBalance)
			{
				return;
			}
			Quote1Message quote1Message = ((quoteHolder != null) ? quoteHolder.__n7f1be1863e2527cf4c9763e7 : null);
			double balance = activeUser.erf;
			try
			{
				for (int i = 0; i < positions.Count; i++)
				{
					ql position = positions[i];
					if (position != null && quote1Message != null)
					{
						balance += ((quote1Message.TradableId == position.evp) ? CalculateProfit(position, qj.CURRENT_PROFIT, quoteHolder) : position.ewu);
					}
				}
				// An exception while summing leaves erg at its previous value, but the callback
				// and the zero check below still run.
				activeUser.erg = balance;
			}
			catch
			{
			}
			if (balanceCallback != null)
			{
				balanceCallback.__na21f0561569c788cc686c1c4();
			}
			// At zero or below, this quote is pushed into the client cache if it is not already
			// the cached last quote, and isEmptyBalance is set. That stops further recalculation
			// and makes PlaceOrder reject orders.
			if (activeUser.erg <= 0.0)
			{
				try
				{
					__n9b4100a51354dc502d979f89 cache = ((ClientSession)ClientSession.__n7cd8363f8354707dfc5e1ac7()).__n0f6c5a40f4c74c9c260175d2.__n1e7939853f10fceaca9a7588();
					if (cache != null && quote1Message != null && (object)cache.GetLastQuote(quote1Message.TradableId, quote1Message.QuoteRouteId) != quote1Message)
					{
						cache.__ne9046aac2c9ec40f809af405(quote1Message);
					}
				}
				catch
				{
				}
				isEmptyBalance = true;
			}
		}

		/// <summary>
		/// Chooses the valuation price: bid for longs and ask for shorts. It switches to a positive
		/// last trade price when that side is 0 or the mode is USE_LAST. The result is also stored
		/// in ewu, which RecalculateBalance reuses for positions without a fresh quote. With no
		/// quote1 it returns 0 and leaves ewu unchanged.
		/// </summary>
		private double CalculateProfit(ql position, qj recalcMode, __nd3240abc7e7d81272319aa09 quoteHolder)
		{
			double num = 0.0;
			bool isLong = position.evx == 10000;
			Quote1Message quote1Message = ((quoteHolder != null) ? quoteHolder.__n7f1be1863e2527cf4c9763e7 : null);
			Quote3Message quote3Message = ((quoteHolder != null) ? quoteHolder.__n7da0c913457a0445c34130e7 : null);
			if (quote1Message != null)
			{
				double lastPrice = (isLong ? quote1Message.Bid : quote1Message.Ask);
				if (lastPrice == 0.0 || orderTriggerMode == TriggerMode.USE_LAST)
				{
					if (quote3Message != null && !double.IsNaN(quote3Message.Price) && quote3Message.Price > 0.0)
					{
						lastPrice = quote3Message.Price;
					}
				}
				num = (position.ewu = CalculateProfit(isLong, position.ewg, lastPrice, position.ewp, recalcMode, position.evr, quote1Message.quoteAdditionalInfo.CrossPrice, position.ews));
			}
			return num;
		}

		/// <summary>
		/// Exposes the same profit and commission formula through the qi interface.
		/// </summary>
		double qi.RecalcBalance(bool isLong, double price, double lastPrice, GAIB instrument, qj recalcMode, double volume, double crossPrice, double swaps)
		{
			return CalculateProfit(isLong, price, lastPrice, instrument, recalcMode, volume, crossPrice, swaps);
		}

		/// <summary>
		/// recalcMode is a flag set. CURRENT_PROFIT adds the price difference (lastPrice − price
		/// for longs, the reverse for shorts) times volume, cross price, lot size and the hAYB
		/// factor, rounded to two decimals. CLOSED_PROFIT subtracts commission, a flat eri when erj
		/// is set and eri × volume otherwise, then adds swaps. Example: a long, 1.1000 to 1.1050,
		/// volume 2, cross 1, lot 100000, factor 1 gives 0.005 × 2 × 100000 = 1000.00.
		/// </summary>
		private double CalculateProfit(bool isLong, double price, double lastPrice, GAIB instrument, qj recalcMode, double volume, double crossPrice, double swaps)
		{
			double num = 0.0;
			if ((recalcMode & qj.CURRENT_PROFIT) == qj.CURRENT_PROFIT)
			{
				double profit = (isLong ? (lastPrice - price) : (price - lastPrice)) * volume * crossPrice * instrument.LotSize * hAYB.__n14be19f5d5cc290a8c7f3ff5(instrument);
				num += Math.Round(profit, 2);
			}
			if ((recalcMode & qj.CLOSED_PROFIT) == qj.CLOSED_PROFIT)
			{
				num -= (activeUser.erj ? activeUser.eri : (activeUser.eri * volume));
				num += swaps;
			}
			return num;
		}

		ql qh.GetPosition(string id)
		{
			return FindPosition(id);
		}

		/// <summary>
		/// Linear search by ewf that returns the first matching position, or null.
		/// </summary>
		private ql FindPosition(string id)
		{
			for (int i = 0; i < positions.Count; i++)
			{
				ql position = positions[i];
				if (position.ewf == id)
				{
					return position;
				}
			}
			return null;
		}

		string qi.ClosePosition(ql closingOrder, double closingLots, __nd3240abc7e7d81272319aa09 quoteHolder, __ne2863caf230567cf58a0ff51 parameter = null)
		{
			return ClosePositionInternal(closingOrder, closingLots, quoteHolder, parameter);
		}

		/// <summary>
		/// Closes closingLots of a position at the current quote, or all of it when closingLots is
		/// at most 0 or larger than evr. A null position returns "", and missing quotes return
		/// "NO_QUOTES_"; both are also set as the error on parameter. "NO_QUOTES_" ends in "_",
		/// which is the mark ClosePosition checks. On success it returns the position's current
		/// ewf, or ewv when ewf is null, and stores that as the answer's result.
		/// </summary>
		private string ClosePositionInternal(ql closingOrder, double closingLots, __nd3240abc7e7d81272319aa09 quoteHolder, __ne2863caf230567cf58a0ff51 parameter = null)
		{
			string result = string.Empty;
			if (closingOrder == null)
			{
				result = "";
				if (parameter != null)
				{
					parameter.__n8b640319159f5b4334cc9254(result);
				}
				return result;
			}
			// Falls back to the stored holder for the position's instrument when the caller gave
			// no holder, or one without quote1. Both quote parts are then required.
			if (quoteHolder == null || quoteHolder.__n7f1be1863e2527cf4c9763e7 == null)
			{
				__nd3240abc7e7d81272319aa09 storedHolder = null;
				quoteHolders.TryGetValue(closingOrder.evo, out storedHolder);
				if (storedHolder == null || storedHolder.__n7f1be1863e2527cf4c9763e7 == null || storedHolder.__n7da0c913457a0445c34130e7 == null)
				{
					result = "NO_QUOTES_";
					if (parameter != null)
					{
						parameter.__n8b640319159f5b4334cc9254(result);
					}
					return result;
				}
				quoteHolder = storedHolder;
			}
			Quote1Message quote1Message = quoteHolder.__n7f1be1863e2527cf4c9763e7;
			Quote3Message quote3Message = quoteHolder.__n7da0c913457a0445c34130e7;
			bool isLong = closingOrder.evx == 10000;
			double amount = closingOrder.evr;
			if (closingLots <= 0.0 || closingLots > amount)
			{
				closingLots = amount;
			}
			// With USE_LAST and a known last price, the position closes at that price. Otherwise
			// longs close at bid and shorts at ask, and a NaN side falls back to the last price.
			// Example: a short in bid/ask mode with ask NaN and last price 50.2 closes at 50.2.
			double closePrice = double.NaN;
			if (orderTriggerMode == TriggerMode.USE_LAST && !double.IsNaN(quote3Message.Price))
			{
				closePrice = quote3Message.Price;
			}
			else
			{
				closePrice = (isLong ? quote1Message.Bid : quote1Message.Ask);
			}
			if (double.IsNaN(closePrice) && !double.IsNaN(quote3Message.Price))
			{
				closePrice = quote3Message.Price;
			}
			// Full close. The position is taken out of positions first. The realised profit is
			// then booked into erf, followed by commission plus swaps, computed as CLOSED_PROFIT
			// with zero prices. The first asset entry's lots, trade count, commission and profit
			// figures then grow by this close.
			if (closingLots == amount)
			{
				closingOrder.ewj = closePrice;
				closingOrder.ewk = quote1Message.cTime;
				positions.Remove(closingOrder);
				double profit = CalculateProfit(closingOrder, qj.CURRENT_PROFIT, quoteHolder);
				activeUser.erf += profit;
				double commission = CalculateProfit(false, 0.0, 0.0, closingOrder.ewp, qj.CLOSED_PROFIT, closingOrder.evr, 0.0, closingOrder.ews);
				activeUser.erf += commission;
				closingOrder.ewl = profit;
				AssetEntry assetEntry = activeUser.erp[0];
				assetEntry.__n51cb2352b5877c496e60a514(assetEntry.__nf9711d66d3678c41a20ccf4c() + closingLots);
				assetEntry.__n3d12bb6ab8ff189fb60e69fd(assetEntry.__n0bfd0a505b16063e5bd5385c() + 1);
				assetEntry.__nb112e7c084265f90ae759f2f(assetEntry.__n7159e3207bf264cef5787d6d() + commission);
				assetEntry.__n6a9ac504b268fc42170cbde4(assetEntry.__n3f2ba66d170303b3a08d3344() + closingOrder.ewl);
				// The same object becomes the closing record. ewv keeps the old position id, ewf
				// takes a fresh counter id, ewx is 0 because nothing remains, eww is 0 for evx
				// 10000 and 1 otherwise, and ewn accumulates the commission.
				closingOrder.ewx = 0.0;
				closingOrder.ewv = closingOrder.ewf;
				orderCounter++;
				closingOrder.ewf = orderCounter.ToString();
				closingOrder.eww = ((closingOrder.evx == 10000) ? 0 : 1);
				closingOrder.ewm = commission;
				closingOrder.ewn = closingOrder.ewn + closingOrder.ewm;
				PostSystemMessage(__naa85be9cad1e8c0594a3c461.TRADE_EXECUTED, closingOrder, quoteHolder);
				PostSystemMessage(__naa85be9cad1e8c0594a3c461.POSITION_CLOSED, closingOrder, quoteHolder);
			}
			else
			{
				// Partial close. The ql returned by exa() takes closingLots as its evr, and the
				// position keeps the rest. The subtraction goes through decimal, so 0.3 − 0.1
				// leaves exactly 0.2, where double arithmetic would give 0.19999999999999998.
				ql partialOrder = closingOrder.exa();
				partialOrder.evr = closingLots;
				closingOrder.evr = (double)((decimal)closingOrder.evr - (decimal)closingLots);
				double profit = CalculateProfit(partialOrder, qj.CURRENT_PROFIT, quoteHolder);
				activeUser.erf += profit;
				// Commission for the closed part uses that part's evr and passes zero swaps, so
				// swaps are not booked into erf at this step.
				double commission = CalculateProfit(false, 0.0, 0.0, partialOrder.ewp, qj.CLOSED_PROFIT, partialOrder.evr, 0.0, 0.0);
				activeUser.erf += commission;
				// ewx records the amount still open, and ewv ties the trade to the position's id.
				// A TRADE_EXECUTED goes out for the closed part and a POSITION_CHANGED for the
				// remainder.
				partialOrder.ewx = closingOrder.evr;
				partialOrder.ewv = closingOrder.ewf;
				partialOrder.eww = ((closingOrder.evx == 10000) ? 0 : 1);
				partialOrder.ewj = closePrice;
				partialOrder.ewk = quote1Message.cTime;
				partialOrder.ewl = profit;
				partialOrder.ewm = commission;
				closingOrder.ewn = closingOrder.ewn + partialOrder.ewm;
				AssetEntry assetEntry = activeUser.erp[0];
				assetEntry.__n51cb2352b5877c496e60a514(assetEntry.__nf9711d66d3678c41a20ccf4c() + closingLots);
				assetEntry.__n3d12bb6ab8ff189fb60e69fd(assetEntry.__n0bfd0a505b16063e5bd5385c() + 1);
				assetEntry.__nb112e7c084265f90ae759f2f(assetEntry.__n7159e3207bf264cef5787d6d() + commission);
				assetEntry.__n6a9ac504b268fc42170cbde4(assetEntry.__n3f2ba66d170303b3a08d3344() + partialOrder.ewl);
				PostSystemMessage(__naa85be9cad1e8c0594a3c461.TRADE_EXECUTED, partialOrder, quoteHolder);
				PostSystemMessage(__naa85be9cad1e8c0594a3c461.POSITION_CHANGED, closingOrder, quoteHolder);
			}
			result = closingOrder.ewf ?? closingOrder.ewv;
			if (parameter != null)
			{
				parameter.__n95b407c67deb319cba343b03 = result;
			}
			return result;
		}

		/// <summary>
		/// Copies the order ids, retrying the copy up to five times if it throws, then cancels each
		/// order and closes each position in full. Both steps use the pinned holder; when that is
		/// null, closes fall back to the stored holder per instrument. A position whose instrument
		/// has no stored quotes gets "NO_QUOTES_" and stays open. Positions are copied to an array
		/// first because each close removes its entry from the list.
		/// </summary>
		public void CloseAllPositions()
		{
			ArrayList orderIds = null;
			for (int i = 0; i < 5; i++)
			{
				try
				{
					orderIds = new ArrayList((ICollection)ordersById.Keys);
				}
				catch
				{
					continue;
				}
				break;
			}
			if (orderIds != null)
			{
				foreach (string orderId in orderIds)
				{
					CancelOrderInternal(orderId, pinnedQuoteHolder, null);
				}
			}
			ql[] array = positions.ToArray();
			for (int j = 0; j < array.Length; j++)
			{
				ClosePositionInternal(array[j], -1.0, pinnedQuoteHolder, null);
			}
		}

		string qh.CancelOrder(string orderId, __nd3240abc7e7d81272319aa09 quoteHolder, __ne2863caf230567cf58a0ff51 parameter = null)
		{
			return CancelOrderInternal(orderId, quoteHolder, parameter);
		}

		/// <summary>
		/// Ids that ZAQB.__n00a2eb962a901ccaa3deba06 splits into a position id and a stop-loss flag
		/// are handled as legs. If that id is still a pending order, only the matching level inside
		/// its ewc is cleared (two values for stop-loss, one for take-profit) and the order is
		/// marked REPLACED. Otherwise the open position's ewd or ewe order is cancelled, reported
		/// and detached. This branch returns orderId even when nothing matches.
		/// </summary>
		private string CancelOrderInternal(string orderId, __nd3240abc7e7d81272319aa09 quoteHolder, __ne2863caf230567cf58a0ff51 parameter = null)
		{
			string positionId;
			bool isStopLoss;
			if (ZAQB.__n00a2eb962a901ccaa3deba06(orderId, out positionId, out isStopLoss))
			{
				ql order;
				ordersById.TryGetValue(positionId, out order);
				if (order != null)
				{
					if (isStopLoss)
					{
						order.ewr = OrderStatus.REPLACED;
						order.ewc.__n81ec1bb84a8d25449bfd47d9 = (order.ewc.__nd525bf7a0368b4c5e89d86bc = double.NaN);
						PostSystemMessage(__naa85be9cad1e8c0594a3c461.ORDER_UPDATED, order, quoteHolder);
					}
					else
					{
						order.ewr = OrderStatus.REPLACED;
						order.ewc.__n7c953fdfdf518064c2f326b7 = double.NaN;
						PostSystemMessage(__naa85be9cad1e8c0594a3c461.ORDER_UPDATED, order, quoteHolder);
					}
				}
				else
				{
					ql position = FindPosition(positionId);
					if (position != null)
					{
						if (isStopLoss)
						{
							position.ewd.ewr = OrderStatus.CANCELED;
							PostSystemMessage(__naa85be9cad1e8c0594a3c461.ORDER_DELETED, position.ewd, quoteHolder);
							PostSystemMessage(__naa85be9cad1e8c0594a3c461.ORDER_EXECUTED, position.ewd, quoteHolder);
							position.ewd = null;
						}
						else
						{
							position.ewe.ewr = OrderStatus.CANCELED;
							PostSystemMessage(__naa85be9cad1e8c0594a3c461.ORDER_DELETED, position.ewe, quoteHolder);
							PostSystemMessage(__naa85be9cad1e8c0594a3c461.ORDER_EXECUTED, position.ewe, quoteHolder);
							position.ewe = null;
						}
					}
				}
				if (parameter != null)
				{
					parameter.__n95b407c67deb319cba343b03 = orderId;
				}
				return orderId;
			}
			// Plain ids are removed from the pending store and reported as CANCELED. Unknown ids
			// yield "ORDER_DOES_NOT_EXISTS_", both as the return value and as the error on
			// parameter.
			ql removedOrder;
			if (ordersById.TryRemove(orderId, out removedOrder))
			{
				removedOrder.ewr = OrderStatus.CANCELED;
				PostSystemMessage(__naa85be9cad1e8c0594a3c461.ORDER_DELETED, removedOrder, quoteHolder);
				PostSystemMessage(__naa85be9cad1e8c0594a3c461.ORDER_EXECUTED, removedOrder, quoteHolder);
				if (parameter != null)
				{
					parameter.__n95b407c67deb319cba343b03 = orderId;
				}
				return orderId;
			}
			if (parameter != null)
			{
				parameter.__n8b640319159f5b4334cc9254("ORDER_DOES_NOT_EXISTS_");
			}
			return "ORDER_DOES_NOT_EXISTS_";
		}

		/// <summary>
		/// Cancels every pending order whose ewo is the given account, limited to tradableId unless
		/// that is null. The answer is "&lt;accepted/&gt;" if at least one order was cancelled, and
		/// the not-exists error otherwise. The keys are copied first because each cancellation
		/// removes an entry from ordersById.
		/// </summary>
		private string CancelAccountOrders(Account account, string tradableId, __ne2863caf230567cf58a0ff51 parameter = null)
		{
			if (account == null)
			{
				if (parameter != null)
				{
					parameter.__n8b640319159f5b4334cc9254("ORDER_DOES_NOT_EXISTS_");
				}
				return "ORDER_DOES_NOT_EXISTS_";
			}
			bool cancelled = false;
			foreach (string orderId in new ArrayList((ICollection)ordersById.Keys))
			{
				ql order = ordersById[orderId];
				if (order.evp == tradableId || tradableId == null)
				{
					if (order.ewo == account)
					{
						CancelOrderInternal(orderId, null, null);
						cancelled = true;
					}
				}
			}
			string result = string.Empty;
			if (cancelled)
			{
				result = "<accepted/>";
				if (parameter != null)
				{
					parameter.__n95b407c67deb319cba343b03 = result;
				}
			}
			else
			{
				result = "ORDER_DOES_NOT_EXISTS_";
				if (parameter != null)
				{
					parameter.__n8b640319159f5b4334cc9254("ORDER_DOES_NOT_EXISTS_");
				}
			}
			return result;
		}

		/// <summary>
		/// Checks a new order, registers it and may try to fill it at once. It fails early when
		/// there is no quotes-ready callback, no quote for the symbol, no instrument for the
		/// tradable id on route -200, or an amount that is not positive or not a multiple of
		/// LotStep. All failures are returned as an answer carrying an error element with code -1.
		/// </summary>
		public __ne2863caf230567cf58a0ff51 PlaceOrder(__n61aa61617f703687b651eebd placeOrderMessage)
		{
			__ne2863caf230567cf58a0ff51 answer = new __ne2863caf230567cf58a0ff51(placeOrderMessage);
			if (quotesReadyCallback == null)
			{
				answer.__n8b640319159f5b4334cc9254("<error code=\"-1\">No quotes</error>");
				return answer;
			}
			// Passes the time of the newest quote to the callback before the request is handled.
			// This line reads lastQuoteHolder, so it relies on OnQuoteUpdate having stored a
			// holder already.
			quotesReadyCallback.__nd7b114c2c098f27aeaf38384?.Invoke(lastQuoteHolder.__n7f1be1863e2527cf4c9763e7.cTime);
			ql order = ql.exb(placeOrderMessage);
			string symbol = order.evo;
			__nd3240abc7e7d81272319aa09 quoteHolder = null;
			quoteHolders.TryGetValue(symbol, out quoteHolder);
			if (quoteHolder == null || quoteHolder.__n7f1be1863e2527cf4c9763e7 == null)
			{
				answer.__n8b640319159f5b4334cc9254(string.Concat("<error code=\"-1\">No price available for ", symbol, "</error>"));
				return answer;
			}
			Quote1Message quote1Message = quoteHolder.__n7f1be1863e2527cf4c9763e7;
			__n2e9dfd72c0448d36dd52540b dataCache = ((ClientSession)ClientSession.__n7cd8363f8354707dfc5e1ac7()).__n0f6c5a40f4c74c9c260175d2;
			order.ewp = dataCache.__nd46f66c1183f27a705a3e7aa().GetInstrumentByTradableIdRouteId(order.evp, -200);
			if (order.ewp == null)
			{
				answer.__n8b640319159f5b4334cc9254(string.Concat("<error code=\"-1\">No trading instrument for ", symbol, "</error>"));
				return answer;
			}
			order.ewq = order.ewp.LotSize;
			decimal amount = (decimal)order.evr;
			// Example: LotStep 0.01 accepts 0.05 (remainder 0) and rejects 0.055. LotStep 0 skips
			// the step test, so any positive amount passes. Working in decimal avoids the tiny
			// non-zero remainder that binary doubles would leave for 0.05 modulo 0.01.
			if (amount <= decimal.Zero || (order.ewp.LotStep != decimal.Zero && amount % order.ewp.LotStep != decimal.Zero))
			{
				answer.__n8b640319159f5b4334cc9254(string.Format("<error code=\"-1\">Invalid amount '{0}' </error>", order.evr));
				return answer;
			}
			order.evs = order.ewp.RoundFloatPrice(order.evs);
			order.evt = order.ewp.RoundFloatPrice(order.evt);
			order.ewi = quote1Message.cTime;
			// ewg is the order's reference price: evt for type 10073 and evs for every other type.
			// ReplaceOrder derives it the same way.
			order.ewg = ((order.evv != 10073) ? order.evs : order.evt);
			DateTime expireTime = quote1Message.cTime;
			// Expiry by time-in-force. 10011 cuts off at dayOrdersCancelTime on the quote's date,
			// or on the next day if the quote's hour and minute are already past it. For example,
			// a cutoff of 16:00 turns a 17:05 quote into 16:00 the next day, and a 15:30 quote
			// into 16:00 the same day. 10008 gets a far-future expiry, 11003 takes the message's
			// expiry, and 11009 throws. Any other value keeps the quote time, so ProcessOrder
			// cancels the order at the next later quote unless it is exempt there.
			switch (order.evu)
			{
			case 10011:
			{
				DateTime cancelTime = new DateTime(expireTime.Year, expireTime.Month, expireTime.Day, dayOrdersCancelTime.Hours, dayOrdersCancelTime.Minutes, dayOrdersCancelTime.Seconds, DateTimeKind.Utc);
				if (expireTime.Hour > cancelTime.Hour || (expireTime.Hour == cancelTime.Hour && expireTime.Minute > cancelTime.Minute))
				{
					cancelTime = cancelTime.AddDays(1.0);
				}
				expireTime = cancelTime;
				break;
			}
			case 10008:
				expireTime = new DateTime(3000, 1, 1);
				break;
			case 11003:
				expireTime = placeOrderMessage.__n139062d175b6c6beb5143501().Value;
				break;
			case 11009:
				throw new NotSupportedException(string.Concat(__n7bfd21e4f5613e399097d9f1.__n26c95e9aacd01c8c413fba40("IsAllowedResponceReason.NotSupportedTIF"), " in VelnoNix"));
			}
			// ewc takes a clone of the message's stop-loss and take-profit settings, or null when
			// the message has none.
			order.ewc = (placeOrderMessage.__n146ab28d16ccc653e5449603() != null) ? ((__nb6f2ceb1669877f193d247ec)placeOrderMessage.__n146ab28d16ccc653e5449603().Clone()) : null;
			order.ewb = expireTime;
			orderCounter++;
			order.ewf = orderCounter.ToString();
			order.ewr = OrderStatus.NEW;
			// The balance check comes after the counter increment, so a rejected order still uses
			// up an id.
			if (isEmptyBalance)
			{
				answer.__n8b640319159f5b4334cc9254("<error code=\"-1\">Not enough balance to open position</error>");
				return answer;
			}
			// The order is reported as new, then stored under its id. Orders of type 10072 or
			// 10071 bound through evw to an open position become that position's ewd or ewe, which
			// OnQuoteUpdate then tests.
			PostSystemMessage(__naa85be9cad1e8c0594a3c461.ORDER_UPDATED, order, quoteHolder);
			PostSystemMessage(__naa85be9cad1e8c0594a3c461.ORDER_EXECUTED, order, quoteHolder);
			ordersById[order.ewf] = order;
			if (order.evv == 10072 || order.evv == 10071)
			{
				ql position = FindPosition(order.evw);
				if (position != null)
				{
					if (order.evv == 10072)
					{
						position.ewd = order;
					}
					else
					{
						position.ewe = order;
					}
				}
			}
			// Type 10031, or any order outside USE_LAST mode, goes through ProcessOrder right
			// away. Its callback fills the answer, passes it to the message's handler and calls
			// __n5c48b1764c12aa70ad8d839c(true) on the message. If __ndf0aaf6d5fb574c8937635bb()
			// still reports false afterwards, the answer is filled here from the order's current
			// status.
			if (order.evv == 10031 || orderTriggerMode != TriggerMode.USE_LAST)
			{
				ProcessOrder(order, symbol, quoteHolder, delegate
				{
					FillPlaceOrderAnswer(answer, order);
					placeOrderMessage.__nff297aa5567536800a2d05c5?.Invoke(answer);
					placeOrderMessage.__n5c48b1764c12aa70ad8d839c(true);
				});
			}
			if (!placeOrderMessage.__ndf0aaf6d5fb574c8937635bb())
			{
				FillPlaceOrderAnswer(answer, order);
			}
			return answer;
		}

		/// <summary>
		/// Any status other than CANCELED counts as accepted and answers with the id in an
		/// &lt;order-id&gt; element. A cancelled order is explained, in this order of priority, by
		/// an empty balance, by the text in ewy, or else by a plain Rejected.
		/// </summary>
		private void FillPlaceOrderAnswer(__ne2863caf230567cf58a0ff51 answer, ql order)
		{
			if (order.ewr != OrderStatus.CANCELED)
			{
				answer.__n95b407c67deb319cba343b03 = "<order-id>" + order.ewf + "</order-id>";
				return;
			}
			if (isEmptyBalance)
			{
				answer.__n8b640319159f5b4334cc9254("<error code=\"-1\">Not enough balance to open position</error>");
				return;
			}
			if (!string.IsNullOrEmpty(order.ewy))
			{
				answer.__n8b640319159f5b4334cc9254("<error code=\"-1\">" + order.ewy + "</error>");
				return;
			}
			answer.__n8b640319159f5b4334cc9254("<error code=\"-1\">Rejected</error>");
		}

		/// <summary>
		/// In the list form, the answer starts as the not-exists error and each cancelled id adds
		/// "&lt;accepted/&gt;". The single-id form cancels one order. With neither, every order of
		/// the message's account on its instrument is cancelled.
		/// </summary>
		public __ne2863caf230567cf58a0ff51 CancelOrder(__n5a075586583024f5c5aaf831 cancelOrderMessage)
		{
			__ne2863caf230567cf58a0ff51 answer = new __ne2863caf230567cf58a0ff51(cancelOrderMessage);
			if (quotesReadyCallback == null)
			{
				answer.__n8b640319159f5b4334cc9254("<error code=\"-1\">No quotes</error>");
				return answer;
			}
			quotesReadyCallback.__nd7b114c2c098f27aeaf38384?.Invoke(lastQuoteHolder.__n7f1be1863e2527cf4c9763e7.cTime);
			List<__n5a075586583024f5c5aaf831> list = cancelOrderMessage.__n3653f38ce9f6a0eaf1c8f1d5;
			if (list != null)
			{
				answer.__n8b640319159f5b4334cc9254("ORDER_DOES_NOT_EXISTS_");
				foreach (__n5a075586583024f5c5aaf831 item in list)
				{
					string orderId = item.__nb4423d8dd23c9c5c8b2fce91();
					if (orderId != null && CancelOrderInternal(orderId, null, answer) != "ORDER_DOES_NOT_EXISTS_")
					{
						answer.__n5ae973a1d4333fa536412267("<accepted/>");
					}
				}
			}
			else if (cancelOrderMessage.__nb4423d8dd23c9c5c8b2fce91() != null)
			{
				CancelOrderInternal(cancelOrderMessage.__nb4423d8dd23c9c5c8b2fce91(), null, answer);
			}
			else
			{
				Account account = cancelOrderMessage.__n8fefb1095b5af5e6c508a16e;
				string tradableId = cancelOrderMessage.__nea6f4dc31c6d1a920c1336f5().TradableId;
				CancelAccountOrders(account, tradableId, answer);
			}
			return answer;
		}

		/// <summary>
		/// Leg ids move a position's stop-loss (ewd.evt) or take-profit (ewe.evs) to the rounded
		/// new price. They are reported as REPLACED only if the price actually changed, and the
		/// answer is the id either way. For plain ids, a missing order answers not-exists.
		/// Otherwise the amount, optionally the type and side, the prices, TIF, binding and ewc are
		/// rewritten, and CheckOrders runs so the changed order can fill against the stored quote.
		/// </summary>
		public __ne2863caf230567cf58a0ff51 ReplaceOrder(__n69457fa866ac1b3daae3a3c0 replaceOrderMessage)
		{
			__ne2863caf230567cf58a0ff51 answer = new __ne2863caf230567cf58a0ff51(replaceOrderMessage);
			if (quotesReadyCallback == null)
			{
				answer.__n8b640319159f5b4334cc9254("<error code=\"-1\">No quotes</error>");
				return answer;
			}
			quotesReadyCallback.__nd7b114c2c098f27aeaf38384?.Invoke(lastQuoteHolder.__n7f1be1863e2527cf4c9763e7.cTime);
			ql order = null;
			string orderId = replaceOrderMessage.__nb4423d8dd23c9c5c8b2fce91();
			string positionId;
			bool isStopLoss;
			if (ZAQB.__n00a2eb962a901ccaa3deba06(orderId, out positionId, out isStopLoss))
			{
				double price = replaceOrderMessage.__n6f52a8b3e53f75240b006b37().Value;
				ql position = FindPosition(positionId);
				if (position != null)
				{
					price = position.ewp.RoundFloatPrice(price);
					if (isStopLoss && position.ewd.evt != price)
					{
						position.ewd.evt = price;
						position.ewd.ewr = OrderStatus.REPLACED;
						order = position.ewd;
					}
					if (!isStopLoss && position.ewe.evs != price)
					{
						position.ewe.evs = price;
						position.ewe.ewr = OrderStatus.REPLACED;
						order = position.ewe;
					}
				}
				if (order != null)
				{
					PostSystemMessage(__naa85be9cad1e8c0594a3c461.ORDER_UPDATED, order, null);
					PostSystemMessage(__naa85be9cad1e8c0594a3c461.ORDER_EXECUTED, order, null);
					CheckOrders(order.evo, null);
				}
				answer.__n95b407c67deb319cba343b03 = orderId;
				return answer;
			}
			if (!ordersById.TryGetValue(orderId, out order))
			{
				answer.__n8b640319159f5b4334cc9254("ORDER_DOES_NOT_EXISTS_");
				return answer;
			}
			order.evr = replaceOrderMessage.__n2f918e350f2168f3bf3db31a().Value;
			if (replaceOrderMessage.__nb38883ae72b76fad18e0034c() != null)
			{
				order.evv = replaceOrderMessage.__nb38883ae72b76fad18e0034c().Value;
			}
			if (replaceOrderMessage.__n9122a22f8f8b2257c86a0ed9() != null)
			{
				order.evx = replaceOrderMessage.__n9122a22f8f8b2257c86a0ed9().Value;
			}
			// Type 10073 keeps its price in evt. Other types keep it in evs, with evt taken from
			// the optional second price.
			if (order.evv == 10073)
			{
				order.evt = order.ewp.RoundFloatPrice(replaceOrderMessage.__n6f52a8b3e53f75240b006b37().Value);
			}
			else
			{
				order.evs = order.ewp.RoundFloatPrice(replaceOrderMessage.__n6f52a8b3e53f75240b006b37().Value);
				if (replaceOrderMessage.__nc5e78f46388987e354e814ca() != null)
				{
					order.evt = order.ewp.RoundFloatPrice(replaceOrderMessage.__nc5e78f46388987e354e814ca().Value);
				}
			}
			order.ewg = ((order.evv != 10073) ? order.evs : order.evt);
			order.evu = replaceOrderMessage.__n915bb4c9b51ebddd43f28218().Value;
			order.evw = replaceOrderMessage.__n9ac28a6a15e6cb89ea2ab216();
			// An expiry is copied into both ewb and ewa only for TIF 11003 when one is given; in
			// every other case the earlier ewb is kept.
			if (order.evu == 11003 && replaceOrderMessage.__n139062d175b6c6beb5143501() != null)
			{
				order.ewb = (order.ewa = replaceOrderMessage.__n139062d175b6c6beb5143501().Value);
			}
			order.ewc = (replaceOrderMessage.__n146ab28d16ccc653e5449603() != null) ? ((__nb6f2ceb1669877f193d247ec)replaceOrderMessage.__n146ab28d16ccc653e5449603().Clone()) : null;
			order.ewr = OrderStatus.REPLACED;
			PostSystemMessage(__naa85be9cad1e8c0594a3c461.ORDER_UPDATED, order, null);
			PostSystemMessage(__naa85be9cad1e8c0594a3c461.ORDER_EXECUTED, order, null);
			CheckOrders(order.evo, null);
			answer.__n95b407c67deb319cba343b03 = orderId;
			return answer;
		}

		public __ne2863caf230567cf58a0ff51 RollbackPosition(__na58fb9b02eafb36b56d81bcc rollbackPositionMessage)
		{
			throw new NotSupportedException("Rollback Position not supported by TradeServerEmulator");
		}

		/// <summary>
		/// With a position id, closes that position, in part when the message gives an amount and
		/// in full otherwise (-1). Without an id, it closes every position of the message's account
		/// whose instrument description compares equal with the message's. A missing position
		/// answers error 4108.
		/// </summary>
		public __ne2863caf230567cf58a0ff51 ClosePosition(__nc646a7ae5df2368706e3857e closePositionMessage)
		{
			__ne2863caf230567cf58a0ff51 answer = new __ne2863caf230567cf58a0ff51(closePositionMessage);
			if (quotesReadyCallback == null)
			{
				answer.__n8b640319159f5b4334cc9254("<error code=\"-1\">No quotes</error>");
				return answer;
			}
			quotesReadyCallback.__nd7b114c2c098f27aeaf38384?.Invoke(lastQuoteHolder.__n7f1be1863e2527cf4c9763e7.cTime);
			if (closePositionMessage == null)
			{
				answer.__n8b640319159f5b4334cc9254("POSITION_WASNT_OPENED_");
				return answer;
			}
			string positionId = closePositionMessage.__nb4423d8dd23c9c5c8b2fce91();
			if (!string.IsNullOrEmpty(positionId))
			{
				ql position = FindPosition(positionId);
				if (position != null)
				{
					double closingLots = ((closePositionMessage.__n2f918e350f2168f3bf3db31a() != null) ? closePositionMessage.__n2f918e350f2168f3bf3db31a().Value : -1.0);
					ClosePositionInternal(position, closingLots, null, answer);
				}
				else
				{
					answer.__n8b640319159f5b4334cc9254("<error code=\"4108\">Position was not found</error>");
				}
			}
			else
			{
				bool closed = false;
				InstrumentDescription instrumentDescription = closePositionMessage.__nea6f4dc31c6d1a920c1336f5();
				Account account = closePositionMessage.__n8fefb1095b5af5e6c508a16e;
				for (int i = 0; i < positions.Count; i++)
				{
					ql position = positions[i];
					if (instrumentDescription == position.ewp.InstrumentDescription && account == position.ewo && !ClosePositionInternal(position, -1.0, null, answer).EndsWith("_"))
					{
						closed = true;
						i--;
					}
				}
				if (closed)
				{
					answer.__n5ae973a1d4333fa536412267("<accepted/>");
				}
				else
				{
					answer.__n8b640319159f5b4334cc9254("POSITION_WASNT_OPENED_");
				}
			}
			return answer;
		}

		public MAcB GetReport(__nc0918485f120553eb5e09282 paramsTable)
		{
			return null;
		}

		/// <summary>
		/// Hands the margin request to the data cache of the client session; the null-conditional
		/// chain makes this a no-op when the session, its cache or DCache is missing.
		/// </summary>
		public void GetMargin(__n1cc0d6deb206c3542d77c9db request)
		{
			((ClientSession)ClientSession.__n7cd8363f8354707dfc5e1ac7())?.__n0f6c5a40f4c74c9c260175d2?.DCache?.__n6a5a1d9509953b4b55296fa7().GetMargin(request);
		}

		/// <summary>
		/// Quote subscriptions are not simulated; they go straight to the vendor connection.
		/// </summary>
		public bool SubscribeQuote(__n680c4c222ba790d8b72f50bb subscribeVendorMessage)
		{
			return vendorConnection.SubscribeQuote(subscribeVendorMessage);
		}

		public bool UnSubscribeQuote(__n680c4c222ba790d8b72f50bb subscribeVendorMessage)
		{
			return vendorConnection.UnSubscribeQuote(subscribeVendorMessage);
		}

		/// <summary>
		/// Unknown symbols get a new empty list each time, so changes to it are not stored.
		/// </summary>
		internal List<string> GetSymbolGroup(string symbol)
		{
			if (symbolGroups.ContainsKey(symbol))
			{
				return symbolGroups[symbol];
			}
			return new List<string>();
		}

		/// <summary>
		/// Called from Connect. Resets the symbol groups and returns an empty instrument table, so
		/// PROCEED_INSTRUMENTS sends nothing until instruments are registered or reloaded.
		/// </summary>
		private Hashtable CreateInstrumentTable()
		{
			symbolGroups = new Dictionary<string, List<string>>();
			return new Hashtable();
		}

		/// <summary>
		/// Rebuilds instrumentMessages from all cached instruments. Each instrument's price source
		/// is set to LASTQUOTE in USE_BID_ASK mode and to ALGO otherwise. Does nothing before the
		/// data cache has a DCache.
		/// </summary>
		private void ReloadInstrumentMessages()
		{
			__n2e9dfd72c0448d36dd52540b dataCache = ((ClientSession)ClientSession.__n7cd8363f8354707dfc5e1ac7()).__n0f6c5a40f4c74c9c260175d2;
			if (dataCache.DCache == null)
			{
				return;
			}
			foreach (GAIB instrument in ((__n50c0b9b8b113be2a88d970d7)dataCache.DCache.Instruments).getSortedInstruments(__n1cbd26c762c26c9e21038a3c.ALL))
			{
				instrument.CurPriceSource = ((orderTriggerMode == TriggerMode.USE_BID_ASK) ? CurPriceSource.LASTQUOTE : CurPriceSource.ALGO);
				instrumentMessages[instrument.TradableId] = instrument.CreateInstrumentMessage();
			}
		}

		public List<__na8d1d99ed35773c2630e31ed> GetHistory(HistoryQuery historyParams)
		{
			return new List<__na8d1d99ed35773c2630e31ed>();
		}

		/// <summary>
		/// Handles the message kinds that are specific to this server and then passes messages on
		/// to the vendor connection. Every kind except INSTRUMENT_ADD_PARAM reaches the forwarding
		/// step at the end.
		/// </summary>
		public void SendMessageToVendor(__nb697878c30cd04b2faf51850 message)
		{
			switch (message.__n6ecca2da3e3280dfb000dd31())
			{
			case __n18119b8ae9bc2128179683e5.PROCEED_MOVE_DATA:
				{
					__ncd60df081b80b4ca67516673 moveDataMessage = (__ncd60df081b80b4ca67516673)message;
					__na646497a91162b87eac58efe moveData = moveDataMessage.__nbcf2a6d715234d0c13a40bb6();
					HistoryQuery historyParams = moveDataMessage.__n1c0b91a5026b1187d6cff7cd();
					CancellationToken cancellationToken = moveDataMessage.__n07157407e66a7a03e0bdd26c();
					// 864000000000 ticks of 100 ns is one day.
					long period = 864000000000L;
					__n165b2b600463cf86a4c883c2.__nb709af97b821f6d864774987((__n3440b4e1bd7de33941aeb21e)this, moveData, historyParams, cancellationToken, period);
					break;
				}
			case __n18119b8ae9bc2128179683e5.PAUSE_MOVE_DATA:
				pauseUpdateBalance = true;
				break;
			case __n18119b8ae9bc2128179683e5.QUOTE_BASE_SETTINGS_CHANGED:
				{
					__na526fcbfb3b351e01b324216 settingsMessage = (__na526fcbfb3b351e01b324216)message;
					if (settingsMessage.__nf4cdadf5ac004f7d06b6f626() != null)
					{
						// The order matters: caches are cleared and instruments reloaded before
						// the user settings are applied. After that the balance is announced
						// again, the empty-balance flag is cleared, a new balance callback is
						// taken if one is given, and any pinned holder is dropped.
						ClearCaches();
						ReloadInstrumentMessages();
						activeUser.callBack(settingsMessage.__nf4cdadf5ac004f7d06b6f626());
						// balanceLimit is the part of ere left after erk percent. For example, erk
						// 30 and ere 10000 give (100 − 30) × 10000 / 100 = 7000.
						balanceLimit = (100 - activeUser.erk) * activeUser.ere / 100.0;
						if (rules != null)
						{
							// FUNCTION_SLTP becomes "1" in single-asset mode and "0" in
							// multi-asset mode, replacing the "0" that InitRules set.
							rules.AddGlobalRule("FUNCTION_SLTP", multiAsset ? "0" : "1");
						}
						PostSystemMessage(__naa85be9cad1e8c0594a3c461.BALANCE_CHANGED, null, null);
						isEmptyBalance = false;
						if (settingsMessage.__n515acda7460f09f661bf8369() != null)
						{
							balanceCallback = settingsMessage.__n515acda7460f09f661bf8369();
						}
						pinnedQuoteHolder = null;
					}
					break;
				}
			case __n18119b8ae9bc2128179683e5.PROCEED_INSTRUMENT_CATEGORIES:
				{
					ArrayList categories = ((__n7ad1c88051726d7edeb0b3a1)message).__n836e70dcd53f5116a3582635();
					if (categories.Count > 0)
					{
						callBack(categories);
					}
					if (vendorConnection != null)
					{
						((DataStream)vendorConnection).SendMessageToVendor(message);
					}
					break;
				}
			case __n18119b8ae9bc2128179683e5.INSTRUMENT_ADD_PARAM:
				{
					// Answers with a property table. It starts with the connection properties,
					// adds this object's Properties under each item's key, then adds vendor
					// parameters only for keys not yet present. Finally the three settings of this
					// object are written, replacing any earlier entries with those names. The
					// method returns without forwarding the original message.
					__n2be8cbe8480e1d48735ba4ce paramMessage = (__n2be8cbe8480e1d48735ba4ce)message;
					Hashtable hashtable = GetConnectionProperties();
					foreach (PropertyItem propertyItem in Properties)
					{
						hashtable.Add(propertyItem.__n8c77df1b0434302e427dc16f(), propertyItem);
					}
					if (vendorConnection != null)
					{
						__n2be8cbe8480e1d48735ba4ce vendorParamMessage = new __n2be8cbe8480e1d48735ba4ce();
						((DataStream)vendorConnection).SendMessageToVendor(vendorParamMessage);
						Hashtable vendorParams = vendorParamMessage.__n95413067494ba826e01f66a5();
						foreach (object key in vendorParams.Keys)
						{
							if (!hashtable.ContainsKey(key))
							{
								hashtable[key] = vendorParams[key];
							}
						}
					}
					hashtable["MultiAsset"] = new PropertyItem("MultiAsset", multiAsset, 4, "property.appearance");
					hashtable["OrderTriggerMode"] = new PropertyItem("OrderTriggerMode", orderTriggerMode, 0, "property.appearance");
					// The cutoff is published as a tick count stored in a double; callBack
					// converts that double back into a TimeSpan.
					hashtable["CancelDayOrdersTime"] = new PropertyItem("CancelDayOrdersTime", (double)dayOrdersCancelTime.Ticks, 8, "property.appearance");
					paramMessage.__n63992a832da6d2d39aa6e42b(hashtable);
					return;
				}
			}
			// Every message that reaches this point replaces quotesReadyCallback: settings
			// messages supply the new one, and all others clear it. While it is null, PlaceOrder,
			// CancelOrder, ReplaceOrder and ClosePosition answer "No quotes".
			if (vendorConnection != null)
			{
				((DataStream)vendorConnection).SendMessageToVendor(message);
				__na526fcbfb3b351e01b324216 settingsMessage = message as __na526fcbfb3b351e01b324216;
				if (settingsMessage != null)
				{
					quotesReadyCallback = settingsMessage.__nd4ad73c8b1e8ca42ee413a1b();
					return;
				}
				quotesReadyCallback = null;
			}
		}

		/// <summary>
		/// Stores the instrument by TradableId and renames it "TEST_INSTRUMENT". The table holds
		/// the same object, so PROCEED_INSTRUMENTS sends the new name.
		/// </summary>
		private void RegisterInstrument(InstrumentMessage instrMessage)
		{
			if (instrMessage == null)
			{
				return;
			}
			instrumentMessages[instrMessage.TradableId] = instrMessage;
			instrMessage.Name = "TEST_INSTRUMENT";
		}

		/// <summary>
		/// Lock-free subscribe and unsubscribe: Combine or Remove is applied to a local copy, then
		/// published with CompareExchange, retrying if another thread changed the handler in
		/// between. The other events below use the same pattern.
		/// </summary>
		public event __n587ef5006f0c57b271c5e8ad VendorMessage
		{
			add
			{
				__n587ef5006f0c57b271c5e8ad current = vendorMessageHandler;
				__n587ef5006f0c57b271c5e8ad previous;
				do
				{
					previous = current;
					__n587ef5006f0c57b271c5e8ad combined = (__n587ef5006f0c57b271c5e8ad)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange<__n587ef5006f0c57b271c5e8ad>(ref vendorMessageHandler, combined, previous);
				}
				while (current != previous);
			}
			remove
			{
				__n587ef5006f0c57b271c5e8ad current = vendorMessageHandler;
				__n587ef5006f0c57b271c5e8ad previous;
				do
				{
					previous = current;
					__n587ef5006f0c57b271c5e8ad reduced = (__n587ef5006f0c57b271c5e8ad)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange<__n587ef5006f0c57b271c5e8ad>(ref vendorMessageHandler, reduced, previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// Handlers run synchronously on the caller's thread, with this object as sender.
		/// </summary>
		protected void RaiseVendorMessage(Hashtable message)
		{
			if (vendorMessageHandler != null)
			{
				vendorMessageHandler(this, message);
			}
		}

		/// <summary>
		/// Builds a new table of the current connection values on each call. INSTRUMENT_ADD_PARAM
		/// starts its answer from it.
		/// </summary>
		private Hashtable GetConnectionProperties()
		{
			return new Hashtable
			{
				{
					"pin",
					pin
				},
				{
					"sessionId",
					sessionId
				},
				{
					"useSSL",
					useSsl
				},
				{
					"user",
					userName
				},
				{
					"hostName",
					hostName
				},
				{
					"timeOut",
					timeOutSeconds
				},
				{
					"failReason",
					failReason
				}
			};
		}

		bool qi.MultiAsset
		{
			get
			{
				return multiAsset;
			}
		}

		/// <summary>
		/// Events fire only when the value actually changes. Switching on raises CONNECTING before
		/// the flag is set and CONNECTED after it; switching off raises nothing here.
		/// </summary>
		public bool Connected
		{
			get
			{
				return connected;
			}
			set
			{
				if (connected != value)
				{
					if (value)
					{
						connectedHandler?.Invoke(this, __na4a879da6fcd446bd7309b2d.CONNECTING);
					}
					connected = value;
					if (value && connectedHandler != null)
					{
						connectedHandler?.Invoke(this, __na4a879da6fcd446bd7309b2d.CONNECTED);
					}
				}
			}
		}

		private event __nf21ef4ac1ad0dd1ca820252f ConnectedInternal
		{
			add
			{
				__nf21ef4ac1ad0dd1ca820252f current = connectedHandler;
				__nf21ef4ac1ad0dd1ca820252f previous;
				do
				{
					previous = current;
					__nf21ef4ac1ad0dd1ca820252f combined = (__nf21ef4ac1ad0dd1ca820252f)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange<__nf21ef4ac1ad0dd1ca820252f>(ref connectedHandler, combined, previous);
				}
				while (current != previous);
			}
			remove
			{
				__nf21ef4ac1ad0dd1ca820252f current = connectedHandler;
				__nf21ef4ac1ad0dd1ca820252f previous;
				do
				{
					previous = current;
					__nf21ef4ac1ad0dd1ca820252f reduced = (__nf21ef4ac1ad0dd1ca820252f)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange<__nf21ef4ac1ad0dd1ca820252f>(ref connectedHandler, reduced, previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// Public face of ConnectedInternal; removal is skipped while no handler is subscribed.
		/// </summary>
		public event __nf21ef4ac1ad0dd1ca820252f OnConnect
		{
			add
			{
				ConnectedInternal += value;
			}
			remove
			{
				if (connectedHandler != null)
				{
					ConnectedInternal -= value;
				}
			}
		}

		public __n8f72fe0bb8bc4a4e0cf93fa0 Reconnect()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// A second call while connected returns at once without redoing any work. Otherwise it
		/// marks the connection as up and selects the user named userName, building an
		/// AccountSettings when that name is unknown. It then connects the vendor, starts an empty
		/// instrument table and announces instruments, then the balance, then
		/// "finishblocktransfer", in that order.
		/// </summary>
		public __n8f72fe0bb8bc4a4e0cf93fa0 Connect(ConnectionParameters parameters)
		{
			if (Connected)
			{
				return new __na1066e97e87de7ffb139654c();
			}
			Connected = true;
			if (Users.ContainsKey(userName))
			{
				CurrentUser = Users[userName];
			}
			else
			{
				CurrentUser = new AccountSettings(userName, this);
			}
			if (vendorConnection != null)
			{
				((DataStream)vendorConnection).Connect(parameters);
			}
			instrumentMessages = CreateInstrumentTable();
			PostSystemMessage(__naa85be9cad1e8c0594a3c461.PROCEED_INSTRUMENT_PARAM, null, null);
			PostSystemMessage(__naa85be9cad1e8c0594a3c461.PROCEED_INSTRUMENTS, null, null);
			PostSystemMessage(__naa85be9cad1e8c0594a3c461.BALANCE_CHANGED, null, null);
			PostProperty("finishblocktransfer", true);
			return new __na1066e97e87de7ffb139654c();
		}

		private event __nc25279b6d0235aac2a921cb8 DisconnectedInternal
		{
			add
			{
				__nc25279b6d0235aac2a921cb8 current = disconnectedHandler;
				__nc25279b6d0235aac2a921cb8 previous;
				do
				{
					previous = current;
					__nc25279b6d0235aac2a921cb8 combined = (__nc25279b6d0235aac2a921cb8)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange<__nc25279b6d0235aac2a921cb8>(ref disconnectedHandler, combined, previous);
				}
				while (current != previous);
			}
			remove
			{
				__nc25279b6d0235aac2a921cb8 current = disconnectedHandler;
				__nc25279b6d0235aac2a921cb8 previous;
				do
				{
					previous = current;
					__nc25279b6d0235aac2a921cb8 reduced = (__nc25279b6d0235aac2a921cb8)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange<__nc25279b6d0235aac2a921cb8>(ref disconnectedHandler, reduced, previous);
				}
				while (current != previous);
			}
		}

		public event __nc25279b6d0235aac2a921cb8 OnDisconnect
		{
			add
			{
				DisconnectedInternal += value;
			}
			remove
			{
				if (disconnectedHandler != null)
				{
					DisconnectedInternal -= value;
				}
			}
		}

		/// <summary>
		/// Only clears the flag. The vendor connection is disconnected separately, in Dispose.
		/// </summary>
		public void Disconnect(DisconnectReason reason)
		{
			Connected = false;
		}

		public bool IsReadOnly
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
				return serverMode;
			}
			set
			{
				serverMode = value;
			}
		}

		/// <summary>
		/// Keeps the rules so that QUOTE_BASE_SETTINGS_CHANGED can rewrite FUNCTION_SLTP later. The
		/// vendor adds its rules first, then this object adds its global switches: trading, route
		/// administration, order modification and partial close on, most other functions off.
		/// </summary>
		public void InitRules(Rules rs)
		{
			rules = rs;
			if (vendorConnection != null)
			{
				((DataStream)vendorConnection).InitRules(rs);
			}
			rs.AddGlobalRule("FUNCTION_POSITIONSADMIN", "0");

			rs.AddGlobalRule("FUNCTION_USERSADMIN", "0");

			rs.AddGlobalRule("FUNCTION_LEVEL2", "0");

			rs.AddGlobalRule("FUNCTION_TRADING", "1");

			rs.AddGlobalRule("FUNCTION_CHART", "0");

			rs.AddGlobalRule("FUNCTION_NEWS", "0");

			rs.AddGlobalRule("FUNCTION_BUILDER", "0");

			rs.AddGlobalRule("FUNCTION_BASKET", "0");

			rs.AddGlobalRule("FUNCTION_REPORT", "0");

			rs.AddGlobalRule("FUNCTION_SHOW_ORDERS", "0");

			rs.AddGlobalRule("FUNCTION_SHOW_POSITIONS", "0");

			rs.AddGlobalRule("FUNCTION_ACCOUNTS", "0");

			rs.AddGlobalRule("FUNCTION_SLTP", "0");

			rs.AddGlobalRule("FUNCTION_BINDEDORDERS", "0");

			rs.AddGlobalRule("FUNCTION_ROUTESADMIN", "1");

			rs.AddGlobalRule("FUNCTION_MODIFY_ORDERTYPE", "1");

			rs.AddGlobalRule("FUNCTION_MODIFY_AMOUNT", "1");

			rs.AddGlobalRule("FUNCTION_MODIFY_PRICE", "1");

			rs.AddGlobalRule("FUNCTION_MODIFY_TIF", "1");

			rs.AddGlobalRule("FUNCTION_PARTIAL_CLOSE", "1");
		}

		public bool EnableMarginChecks
		{
			get
			{
				return autoReconnect;
			}
			set
			{
				autoReconnect = value;
			}
		}

		/// <summary>
		/// Only the newest listener is kept; each call replaces the previous one.
		/// </summary>
		public void AddListener(__nd193b1b0612e6161867bdd26 listener)
		{
			messageListener = listener;
		}

		public void RemoveListener(__nd193b1b0612e6161867bdd26 listener)
		{
		}

		/// <summary>
		/// Messages are delivered synchronously and are dropped when no listener is registered.
		/// </summary>
		private void SendMessages(Message message)
		{
			if (messageListener != null)
			{
				messageListener.newMessage(this, message);
			}
		}

		/// <summary>
		/// Messages are delivered one by one in array order, on the calling thread.
		/// </summary>
		private void SendMessages(Message[] messages)
		{
			if (messageListener != null)
			{
				foreach (Message message in messages)
				{
					messageListener.newMessage(this, message);
				}
			}
		}

		bool qh.SendSystemMessage(__naa85be9cad1e8c0594a3c461 code, ql argument, __nd3240abc7e7d81272319aa09 quoteHolder)
		{
			return PostSystemMessage(code, argument, quoteHolder);
		}

		/// <summary>
		/// Shares orderCounter with PlaceOrder and with full closes, so all three draw ids from one
		/// rising sequence.
		/// </summary>
		string qh.GetFreeOrderID()
		{
			orderCounter++;
			return orderCounter.ToString();
		}

		/// <summary>
		/// Turns an internal event and its order or position into platform messages and sends them
		/// to the listener. Codes it does not handle return false and send nothing.
		/// PROCEED_INSTRUMENT_PARAM is accepted but sends an empty batch.
		/// </summary>
		private bool PostSystemMessage(__naa85be9cad1e8c0594a3c461 code, ql argument, __nd3240abc7e7d81272319aa09 quoteHolder)
		{
			Message[] messages = new Message[0];
			Quote1Message quote1Message = ((quoteHolder != null) ? quoteHolder.__n7f1be1863e2527cf4c9763e7 : null);
			switch (code)
			{
			case __naa85be9cad1e8c0594a3c461.PROCEED_INSTRUMENTS:
				if (instrumentMessages != null)
				{
					messages = new Message[instrumentMessages.Count];
					int index = 0;
					foreach (InstrumentMessage instrumentMessage in instrumentMessages.Values)
					{
						messages[index++] = instrumentMessage;
					}
				}
				break;
			case __naa85be9cad1e8c0594a3c461.BALANCE_CHANGED:
				// The user's Request is sent alone here, and appended after position and close
				// messages below so that every such change also refreshes the balance.
				messages = new Message[] { activeUser.Request };
				break;
			case __naa85be9cad1e8c0594a3c461.POSITION_CHANGED:
			{
				PositionMessage positionMessage = new PositionMessage();
				positionMessage.OperationType = new int?(argument.evx);
				positionMessage.Amount = new double?(argument.evr);
				positionMessage.TradableId = argument.evp;
				positionMessage.OpenOrderId = argument.ewf;
				positionMessage.PositionId = argument.ewv;
				positionMessage.OpenPrice = new double?(argument.ewg);
				positionMessage.OpenCrossPrice = new double?(argument.ewh);
				positionMessage.OpenTime = new DateTime?(argument.ewi);
				positionMessage.CloseOrderId = "-1";
				positionMessage.CloseTime = new DateTime?(new DateTime(1970, 1, 1, 0, 0, 0, 0));
				// Commission follows the same rule as CalculateProfit. For example, eri 2.5 on
				// amount 4 gives 10 when erj is false, and 2.5 when erj is true.
				if (!activeUser.erj)
				{
					positionMessage.Commission = activeUser.eri * positionMessage.Amount;
				}
				else
				{
					positionMessage.Commission = new double?(activeUser.eri);
				}
				// When ewc is present and __nc46f4801d635e6dcb421ba70() is false, stop-loss and
				// take-profit are reported as levels from ewc. Their ids are leg ids built by
				// ZAQB.KQAB from the position id, or "-1" where the level is NaN. Otherwise the
				// ids of the attached ewd and ewe orders are used, or "-1" when none is attached.
				if (argument.ewc != null && !argument.ewc.__nc46f4801d635e6dcb421ba70())
				{
					positionMessage.StopLossLimit = argument.ewc.__n81ec1bb84a8d25449bfd47d9;
					if (!double.IsNaN(positionMessage.StopLossLimit))
					{
						positionMessage.StopLossOrderId = ZAQB.KQAB(positionMessage.PositionId, true);
					}
					else
					{
						positionMessage.StopLossOrderId = "-1";
					}
					positionMessage.TakeProfitLimit = argument.ewc.__n7c953fdfdf518064c2f326b7;
					if (!double.IsNaN(positionMessage.TakeProfitLimit))
					{
						positionMessage.TakeProfitOrderId = ZAQB.KQAB(positionMessage.PositionId, false);
					}
					else
					{
						positionMessage.TakeProfitOrderId = "-1";
					}
				}
				else
				{
					positionMessage.StopLossOrderId = argument.ewd?.ewf ?? "-1";
					positionMessage.TakeProfitOrderId = argument.ewe?.ewf ?? "-1";
				}
				positionMessage.Account = argument.ewo.AccountId;
				positionMessage.Swaps = new double?(argument.ews);
				positionMessage.RouteId = -200;
				positionMessage.Comment = argument.evy;
				positionMessage.ProductType = argument.ewz;
				positionMessage.StrategyId = argument.evz;
				messages = new Message[] { positionMessage, activeUser.Request };
				break;
			}
			case __naa85be9cad1e8c0594a3c461.POSITION_CLOSED:
			{
				ClosePositionMessage closePositionMessage = new ClosePositionMessage();
				closePositionMessage.Id = argument.ewv;
				closePositionMessage.CloseOrderId = argument.ewf;
				closePositionMessage.ClosePrice = argument.ewj;
				closePositionMessage.CloseTime = argument.ewk;
				closePositionMessage.Pnl = argument.ewl;
				closePositionMessage.Commission = argument.ewn;
				messages = new Message[] { closePositionMessage, activeUser.Request };
				break;
			}
			case __naa85be9cad1e8c0594a3c461.TRADE_EXECUTED:
			{
				TradeMessage tradeMessage = new TradeMessage();
				tradeMessage.AccountId = argument.ewo.AccountId;
				tradeMessage.BuySell = argument.evx;
				tradeMessage.Amount = argument.evr;
				tradeMessage.TradableId = argument.evp;
				tradeMessage.ExtId = "";
				// tradeCounter is bumped for every trade report, so trade ids are separate from
				// the order ids.
				tradeCounter++;
				tradeMessage.TradeId = tradeCounter.ToString();
				tradeMessage.OrderId = argument.ewf;
				// A trade that has a close price (ewj not NaN) is a closing trade: the price is
				// ewj, the side flips between 10000 and 10001, and PnL is reported. Opening trades
				// use ewg and keep their side. Netting instruments and multi-asset mode also
				// report PnL and set IsClosing.
				tradeMessage.Price = (!double.IsNaN(argument.ewj) ? argument.ewj : argument.ewg);
				tradeMessage.OrderType = argument.evv;
				if (!double.IsNaN(argument.ewj))
				{
					tradeMessage.BuySell = ((tradeMessage.BuySell == 10000) ? 10001 : 10000);
				}
				tradeMessage.Time = argument.ewi;
				if (quote1Message != null)
				{
					tradeMessage.Time = quote1Message.cTime;
				}
				if (!double.IsNaN(argument.ewj) || (argument.ewp != null && argument.ewp.TradingPositionType == TradingPositionType.NETTING) || multiAsset)
				{
					tradeMessage.PnL = argument.ewl;
					tradeMessage.IsClosing = true;
				}
				tradeMessage.Comission = Math.Abs(argument.ewm);
				tradeMessage.PositionID = argument.ewv;
				tradeMessage.PositionSide = argument.eww;
				tradeMessage.LastPositionAmount = argument.ewx;
				tradeMessage.OpenCrossPrise = argument.ewh;
				tradeMessage.RouteId = -200;
				tradeMessage.ProductType = argument.ewz;
				messages = new Message[] { tradeMessage };
				break;
			}
			case __naa85be9cad1e8c0594a3c461.ORDER_UPDATED:
			{
				OpenOrderMessage openOrderMessage = new OpenOrderMessage();
				openOrderMessage.OrderNumber = argument.ewf;
				openOrderMessage.OrderType = argument.evv;
				openOrderMessage.BuySell = argument.evx;
				openOrderMessage.Quantity = argument.evr;
				if (argument.ewr == OrderStatus.FILLED)
				{
					openOrderMessage.SharesFilled = argument.evr;
				}
				openOrderMessage.TradableId = argument.evp;
				// Type 10073 reports evt as its price. Types 10033 and 10076 report evs as the
				// price and evt as StopLimit. All other types report evs.
				if (argument.evv == 10073)
				{
					openOrderMessage.Price = argument.evt;
				}
				else if (argument.evv == 10033 || argument.evv == 10076)
				{
					openOrderMessage.Price = argument.evs;
					openOrderMessage.StopLimit = argument.evt;
				}
				else
				{
					openOrderMessage.Price = argument.evs;
				}
				if (argument.ewc != null)
				{
					openOrderMessage.StopLossPriceValue = argument.ewc.__n81ec1bb84a8d25449bfd47d9;
					openOrderMessage.StopLossPriceType = argument.ewc.__n966b8a62293590907569b2c9;
					openOrderMessage.StopLossLimitPriceValue = argument.ewc.__nd525bf7a0368b4c5e89d86bc;
					openOrderMessage.TakeProfitPriceValue = argument.ewc.__n7c953fdfdf518064c2f326b7;
					openOrderMessage.TakeProfitPriceType = argument.ewc.__n6c3dd241be6c76d310e40dd7;
				}
				if (argument.ewa > DateTime.MinValue)
				{
					openOrderMessage.ExpireTime = argument.ewa;
				}
				openOrderMessage.TimeInForce = argument.evu;
				openOrderMessage.BoundToOrderId = argument.evw;
				openOrderMessage.UTCDateTime = argument.ewi;
				openOrderMessage.LastUpdateTime = ((quote1Message != null) ? quote1Message.cTime : openOrderMessage.UTCDateTime);
				openOrderMessage.Account = argument.ewo.AccountId;
				openOrderMessage.Token = "-1";
				openOrderMessage.Comment = argument.evy;
				openOrderMessage.OrderStatus = new OrderStatus?(argument.ewr);
				openOrderMessage.PositionId = argument.ewv;
				// Leg ids, as recognised by ZAQB, are reported as inactive; ordinary order ids as
				// active.
				openOrderMessage.Active = !ZAQB.__n00a2eb962a901ccaa3deba06(argument.ewf, out string _, out bool _);
				openOrderMessage.RouteID = -200;
				openOrderMessage.Replaceable = true;
				openOrderMessage.ProductType = argument.ewz;
				openOrderMessage.ExecutionType = new OrderExecutionType?(BwUB.HQUB(argument.ewr));
				openOrderMessage.StrategyId = argument.evz;
				messages = new Message[] { openOrderMessage };
				break;
			}
			case __naa85be9cad1e8c0594a3c461.ORDER_DELETED:
			{
				OrderDialogMessage orderDialogMessage = new OrderDialogMessage();
				((Message)orderDialogMessage).Code = __naa85be9cad1e8c0594a3c461.ORDER_DELETED;
				orderDialogMessage.DialogId = 19940501;
				orderDialogMessage.OrderId = argument.ewf;
				orderDialogMessage.Price = argument.evs;
				orderDialogMessage.BoundToOrderId = argument.evw;
				orderDialogMessage.OrderType = argument.evv;
				orderDialogMessage.ProductType = argument.ewz;
				// When a quote was passed, the time comes from the stored holder for the order's
				// instrument. Without a quote, ewk is used.
				if (quote1Message != null)
				{
					__nd3240abc7e7d81272319aa09 storedHolder;
					quoteHolders.TryGetValue(argument.evo, out storedHolder);
					if (storedHolder != null)
					{
						quote1Message = storedHolder.__n7f1be1863e2527cf4c9763e7;
					}
				}
				orderDialogMessage.CancelTime = (orderDialogMessage.CloseTime = ((quote1Message != null) ? quote1Message.cTime : argument.ewk));
				messages = new Message[] { orderDialogMessage };
				break;
			}
			case __naa85be9cad1e8c0594a3c461.ORDER_EXECUTED:
			{
				__nf183731c41e88e1b262fa27f executionMessage = new __nf183731c41e88e1b262fa27f();
				executionMessage.__n3eb066afe9d5d71eb3ed1667(argument.ewo.AccountId);
				executionMessage.__nb12282064c56eb61c1c7478b = argument.evp;
				executionMessage.__n016059db6ebdc6d2a6720235 = argument.ewr;
				executionMessage.__nf21f8b06f167158416075648(new OrderExecutionType?(BwUB.HQUB(argument.ewr)));
				executionMessage.__nb4a31274a3ddc20e5f2031fb((quote1Message != null) ? quote1Message.cTime : argument.ewi);
				executionMessage.__nbab45a5f16a71c2c33ff43bc(argument.evx);
				executionMessage.__n736cacda8c3a77fd0ebbe5b8(argument.ewf);
				executionMessage.__n221f2c154021e8ca767a1df4(argument.evv);
				executionMessage.__ndbced6300a7532cc8c2143a7(true);
				executionMessage.__n17979d4a289b4e24ed2809e3(argument.evw);
				// As in ORDER_UPDATED, type 10073 carries its price in evt. Other types send evs
				// as the price and evt as the second price.
				if (argument.evv == 10073)
				{
					executionMessage.__necbbbf5ca352ca99681162e2(argument.evt);
				}
				else
				{
					executionMessage.__necbbbf5ca352ca99681162e2(argument.evs);
					executionMessage.__n136a1ee0100f9383e0904eb5(argument.evt);
				}
				executionMessage.__n0913d7df1e39fd20faf3e903(argument.evr);
				executionMessage.__n57d74d21bb787a8117055c84 = -200;
				executionMessage.__n0a3a3669de1f2c48ead1a9c2(argument.evu);
				executionMessage.__n8b319689dc6d1d09ce95e1f4((quote1Message != null) ? quote1Message.cTime : executionMessage.__n321c2eca255b4adead2bd19e());
				executionMessage.__n94a81c7e9f8adf0c97a25d64 = argument.ewz;
				messages = new Message[] { executionMessage };
				break;
			}
			case __naa85be9cad1e8c0594a3c461.STOP_LOSS_ORDER:
			{
				// Execution report for the stop-loss leg of argument. Its id is ZAQB.KQAB(ewf,
				// true), its type is 10072, it is bound to ewf, its price is ewg and its side is
				// opposite to the position's. TAKE_PROFIT_ORDER below is identical except that it
				// uses false and 10071.
				__nf183731c41e88e1b262fa27f stopLossMessage = new __nf183731c41e88e1b262fa27f();
				stopLossMessage.__n736cacda8c3a77fd0ebbe5b8(ZAQB.KQAB(argument.ewf, true));
				stopLossMessage.__n221f2c154021e8ca767a1df4(10072);
				stopLossMessage.__n17979d4a289b4e24ed2809e3(argument.ewf);
				stopLossMessage.__necbbbf5ca352ca99681162e2(argument.ewg);
				stopLossMessage.__ndbced6300a7532cc8c2143a7(false);
				stopLossMessage.__n016059db6ebdc6d2a6720235 = argument.ewr;
				stopLossMessage.__nf21f8b06f167158416075648(new OrderExecutionType?(BwUB.HQUB(argument.ewr)));
				stopLossMessage.__nbab45a5f16a71c2c33ff43bc((argument.evx == 10000) ? 10001 : 10000);
				stopLossMessage.__n3eb066afe9d5d71eb3ed1667(argument.ewo.AccountId);
				stopLossMessage.__nb12282064c56eb61c1c7478b = argument.evp;
				stopLossMessage.__nb4a31274a3ddc20e5f2031fb(argument.ewi);
				stopLossMessage.__n0913d7df1e39fd20faf3e903(argument.evr);
				stopLossMessage.__n57d74d21bb787a8117055c84 = -200;
				stopLossMessage.__n0a3a3669de1f2c48ead1a9c2(argument.evu);
				stopLossMessage.__n8b319689dc6d1d09ce95e1f4((quote1Message != null) ? quote1Message.cTime : stopLossMessage.__n321c2eca255b4adead2bd19e());
				stopLossMessage.__n94a81c7e9f8adf0c97a25d64 = argument.ewz;
				messages = new Message[] { stopLossMessage };
				break;
			}
			case __naa85be9cad1e8c0594a3c461.TAKE_PROFIT_ORDER:
			{
				__nf183731c41e88e1b262fa27f takeProfitMessage = new __nf183731c41e88e1b262fa27f();
				takeProfitMessage.__n736cacda8c3a77fd0ebbe5b8(ZAQB.KQAB(argument.ewf, false));
				takeProfitMessage.__n221f2c154021e8ca767a1df4(10071);
				takeProfitMessage.__n17979d4a289b4e24ed2809e3(argument.ewf);
				takeProfitMessage.__necbbbf5ca352ca99681162e2(argument.ewg);
				takeProfitMessage.__ndbced6300a7532cc8c2143a7(false);
				takeProfitMessage.__n016059db6ebdc6d2a6720235 = argument.ewr;
				takeProfitMessage.__nf21f8b06f167158416075648(new OrderExecutionType?(BwUB.HQUB(argument.ewr)));
				takeProfitMessage.__nbab45a5f16a71c2c33ff43bc((argument.evx == 10000) ? 10001 : 10000);
				takeProfitMessage.__n3eb066afe9d5d71eb3ed1667(argument.ewo.AccountId);
				takeProfitMessage.__nb12282064c56eb61c1c7478b = argument.evp;
				takeProfitMessage.__nb4a31274a3ddc20e5f2031fb(argument.ewi);
				takeProfitMessage.__n0913d7df1e39fd20faf3e903(argument.evr);
				takeProfitMessage.__n57d74d21bb787a8117055c84 = -200;
				takeProfitMessage.__n0a3a3669de1f2c48ead1a9c2(argument.evu);
				takeProfitMessage.__n8b319689dc6d1d09ce95e1f4((quote1Message != null) ? quote1Message.cTime : takeProfitMessage.__n321c2eca255b4adead2bd19e());
				takeProfitMessage.__n94a81c7e9f8adf0c97a25d64 = argument.ewz;
				messages = new Message[] { takeProfitMessage };
				break;
			}
			case __naa85be9cad1e8c0594a3c461.PROCEED_INSTRUMENT_PARAM:
				break;
			default:
				return false;
			}
			SendMessages(messages);
			return true;
		}

		/// <summary>
		/// The value is sent as its ToString() text, so true arrives as "True".
		/// </summary>
		private void PostProperty(string property, object value)
		{
			__n91b1ae632f1d7cfa6b0f5729.__ne7b50705bff55d9926418f25 propertyMessage = new __n91b1ae632f1d7cfa6b0f5729.__ne7b50705bff55d9926418f25();
			propertyMessage.__nee47ce80ab0280bff948b5c1 = property;
			propertyMessage.__n94b2ba1017db750750e2cd7e = value.ToString();
			SendMessages(propertyMessage);
		}

		public event __n1891c8e87a7da6d95e281eff OnMessageSndRcv
		{
			add
			{
				__n1891c8e87a7da6d95e281eff current = messageSndRcvHandler;
				__n1891c8e87a7da6d95e281eff previous;
				do
				{
					previous = current;
					__n1891c8e87a7da6d95e281eff combined = (__n1891c8e87a7da6d95e281eff)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange<__n1891c8e87a7da6d95e281eff>(ref messageSndRcvHandler, combined, previous);
				}
				while (current != previous);
			}
			remove
			{
				__n1891c8e87a7da6d95e281eff current = messageSndRcvHandler;
				__n1891c8e87a7da6d95e281eff previous;
				do
				{
					previous = current;
					__n1891c8e87a7da6d95e281eff reduced = (__n1891c8e87a7da6d95e281eff)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange<__n1891c8e87a7da6d95e281eff>(ref messageSndRcvHandler, reduced, previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// A single item wrapping the UserProperties snapshot under modelPropertyName, which the
		/// constructor sets to "Users".
		/// </summary>
		public ArrayList Properties
		{
			get
			{
				return new ArrayList
				{
					new PropertyItem(modelPropertyName, UserProperties, 52, modelPropertyName)
				};
			}
		}

		/// <summary>
		/// Applies a property list. A setting changes only when its item is present, except the
		/// modelling schema, which falls back to "" when missing. Typed items are cast directly, so
		/// a value of the wrong type throws. OrderTriggerMode is read as an int. The first call
		/// also starts the balance thread.
		/// </summary>
		public void callBack(ArrayList props)
		{
			modellingSchema = (PropertyItem.__nc7521206daa5857b3335b446(props, "Modelling shema", "") as string);
			PropertyItem propertyItem = PropertyItem.__n15cc978ea4aca51199574e49(props, modelPropertyName);
			if (propertyItem != null && propertyItem.__n52a838dbc41e7db394fb808d() != null && propertyItem.__n52a838dbc41e7db394fb808d() is Hashtable)
			{
				UserProperties = (Hashtable)propertyItem.__n52a838dbc41e7db394fb808d();
			}
			propertyItem = PropertyItem.__n15cc978ea4aca51199574e49(props, "OrderTriggerMode");
			if (propertyItem != null)
			{
				object triggerModeValue = propertyItem.__n52a838dbc41e7db394fb808d();
				if (triggerModeValue != null)
				{
					orderTriggerMode = (TriggerMode)((int)triggerModeValue);
				}
			}
			propertyItem = PropertyItem.__n15cc978ea4aca51199574e49(props, "CancelDayOrdersTime");
			if (propertyItem != null)
			{
				object cancelTimeValue = propertyItem.__n52a838dbc41e7db394fb808d();
				if (cancelTimeValue != null)
				{
					TimeSpan timeSpan;
					// The cutoff can arrive as a TimeSpan or as a tick count in a double, matching
					// what INSTRUMENT_ADD_PARAM publishes. For example, 576000000000 ticks is
					// 16:00.
					if (cancelTimeValue is TimeSpan)
					{
						timeSpan = (TimeSpan)cancelTimeValue;
					}
					else
					{
						timeSpan = new TimeSpan((long)((double)cancelTimeValue));
					}
					DateTime dateTime = Utils.__nfe29700118bbc0853ae6bbd5();
					// The cutoff is placed on today's date from Utils and passed through the
					// session's __n7cad954dcbc1751a5356b189 together with DCache. Only the time of
					// day of the result is kept as dayOrdersCancelTime.
					DateTime dateTime2 = ClientSession.__n27cf74a60a98ba95bdcc84d8().__nd5c86dd62025526d7412c49e().__n7cad954dcbc1751a5356b189(new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds), ClientSession.__n27cf74a60a98ba95bdcc84d8().__n0f6c5a40f4c74c9c260175d2.DCache, false);
					dayOrdersCancelTime = new TimeSpan(dateTime2.Hour, dateTime2.Minute, dateTime2.Second);
				}
			}
			propertyItem = PropertyItem.__n15cc978ea4aca51199574e49(props, "MultiAsset");
			if (propertyItem != null)
			{
				object multiAssetValue = propertyItem.__n52a838dbc41e7db394fb808d();
				if (multiAssetValue != null)
				{
					multiAsset = (bool)multiAssetValue;
				}
			}
			propertyItem = PropertyItem.__n15cc978ea4aca51199574e49(props, "user");
			if (propertyItem != null)
			{
				userName = (string)propertyItem.__n52a838dbc41e7db394fb808d();
			}
			propertyItem = PropertyItem.__n15cc978ea4aca51199574e49(props, "pin");
			if (propertyItem != null)
			{
				pin = (string)propertyItem.__n52a838dbc41e7db394fb808d();
			}
			propertyItem = PropertyItem.__n15cc978ea4aca51199574e49(props, "sessionId");
			if (propertyItem != null)
			{
				sessionId = (string)propertyItem.__n52a838dbc41e7db394fb808d();
			}
			propertyItem = PropertyItem.__n15cc978ea4aca51199574e49(props, "symbols");
			if (propertyItem != null)
			{
				symbols = (string[])propertyItem.__n52a838dbc41e7db394fb808d();
			}
			propertyItem = PropertyItem.__n15cc978ea4aca51199574e49(props, "useSSL");
			if (propertyItem != null)
			{
				useSsl = (bool)propertyItem.__n52a838dbc41e7db394fb808d();
			}
			propertyItem = PropertyItem.__n15cc978ea4aca51199574e49(props, "hostName");
			if (propertyItem != null)
			{
				hostName = (string)propertyItem.__n52a838dbc41e7db394fb808d();
			}
			propertyItem = PropertyItem.__n15cc978ea4aca51199574e49(props, "timeOut");
			if (propertyItem != null)
			{
				timeOutSeconds = Convert.ToInt32(propertyItem.__n52a838dbc41e7db394fb808d());
			}
			// The thread is created only once. Later calls change the settings that the running
			// loop reads.
			if (balanceUpdateThread == null)
			{
				balanceUpdateThread = __n1c994b34a57d649a8eb7fe98.__n4743aa14774120655797f80f(new WaitCallback(UpdateBalancesLoop));
				balanceUpdateThread.Name = "TradeServerEmulator.UpdateBalances";
			}
		}

		static TradeServerEmulator()
		{
			ServerPropertiesTag = "ServerProperties";
		}
	}
}
