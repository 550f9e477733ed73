/*
 * Holds one editable order line of a basket: instrument, account, side, type, prices, quantities,
 * option fields and stop-loss/take-profit settings. SetInstrument resolves the instrument from the
 * trade manager's cache, moves the quote subscription from the previous description to the new one
 * and seeds prices from the last quote. After that, newQuote caches bid, ask and last values,
 * fills zero prices, re-derives linked prices and raises Changed. Stop-loss and take-profit prices
 * and ticks are computed on demand from SlTpHolder. CopyTo, IsEquivalentTo, ToXml and FromXml
 * copy, compare and persist the field set, and Dispose drops the quote listener.
 */
using App.Alerts;
using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using ea;
using TradeHistory;
using LorbeVik.Cache.Instruments;
using NumberFormatter = Trading.Orders.CachedInstrument;
using OrderTriggerState = HistoryRequests2.OrderTriggerState;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Xml;

namespace OrderTypes
{
	public class BasketOrder : IQuoteListener, IDisposable
	{
		/// <summary>
		/// Stop-loss, stop-loss-limit and take-profit trigger values and their offset types; when
		/// null, every price and tick getter below returns NaN.
		/// </summary>
		public OrderTriggerState SlTpHolder;

		/// <summary>
		/// Link indexes line up with securityGroups: index 1 is "Bid" and index 2 is "Ask".
		/// </summary>
		public const int LinkIndexNone = 0;

		public const int LinkIndexBid = 1;

		public const int LinkIndexAsk = 2;

		public string Tag;

		private IInstrument _instrument;

		private InstrumentDescription _instrumentDescription;

		private InstrumentDescription _oldInstrumentDescription;

		public bool FancyOrder;

		private string _linkType = "None";

		/// <summary>
		/// RecalculatePrices matches LinkType against entries 1 to 3 of this array by string
		/// equality, so changing its contents changes which link applies; entry 0 matches no link.
		/// </summary>
		public string[] securityGroups = new string[4] { "None", "Bid", "Ask", "Last" };

		private double _offset;

		private string _tradingExchange = string.Empty;

		private string _account;

		private Account _accountObject;

		private bool _isLinked;

		private double _bidSpread = 0.0;

		private double _askSpread = 0.0;

		private double _lastPrice = 0.0;

		private string _message = "";

		private string _status = "New";

		private TradeApplication _application;

		private double _percent = 1.0;

		private double _quantity = 1.0;

		/// <summary>
		/// The starting value of -1 is also the value ToXml writes and FromXml restores when
		/// nothing else was set.
		/// </summary>
		private double _disclosedQty = -1.0;

		public double _offsetStopLoss;

		public double _offsetStopLossLimit;

		public double _offsetTakeProfit;

		private bool _isTrailingStop = false;

		private double _price;

		private double _stopPrice;

		/// <summary>
		/// The starting order type is 10031, which SetInstrument treats specially: it reseeds
		/// prices even when the instrument is unchanged.
		/// </summary>
		private int _orderType = 10031;

		public int? AutoIocOriginalType;

		private int _operation = 10000;

		private int _timeInForce = 10011;

		private bool _active = true;

		private bool _isPaused;

		private int _putCall;

		private decimal _strikePrice;

		private DateTime _expiryDate;

		private string _identifier = "";

		/// <summary>
		/// Shared by all instances; each constructor increments it, so identifiers run 1, 2, 3 and
		/// so on within the process.
		/// </summary>
		private static int _counter;

		private DateTimeFormatInfo _dateFormat = new DateTimeFormatInfo();

		/// <summary>
		/// Last level-one quote seen, seeded by SubscribeToQuotes and replaced by each newQuote.
		/// </summary>
		private Quote1Message _quote = null;

		public ProductType productType;

		/// <summary>
		/// List of DynProperty items; CopyTo clones each item and FromXml rebuilds the list from
		/// the order type's defaults.
		/// </summary>
		public ArrayList advancedOrdersParameters;

		// The order's fields under the names the order ticket loads them by.

		public ProductType ProductType => productType;

		public ArrayList Properties => advancedOrdersParameters;

		public double Factor = 1.0;

		private Trading.Orders.OrderTemplate _stopSettings;

		private EventHandler _changed;

		public BasketOrder(IInstrument instr, TradeApplication application)
		{
			// Prefix increment, so the first order created gets "1".
			_identifier = (++_counter).ToString();
			// The Instrument setter runs first and also sets _instrumentDescription, so
			// SetInstrument below sees that description as the previous one.
			Instrument = instr;
			// Must be assigned before SetInstrument, which reads the instrument cache through
			// _application.
			_application = application;
			if (instr != null)
			{
				// The OrderType is still the default 10031 here, so SetInstrument always seeds
				// Price and StopPrice from the last quote, when there is one.
				SetInstrument(instr.InstrumentDescription);
			}
			// A null instrument also passes this test, so FromXml's blank order gets the mapped
			// order type as well.
			if (!(Instrument is Trading.Orders.PortfolioInstrument))
			{
				OrderType = OrderTypeMapper.GetOrderTypeId(Utils.ScriptsFolder);
			}
		}

		public double StopLossPrice
		{
			get
			{
				return SpecifyPriceByPriceType(SLTPOrder.SL);
			}
		}

		public double StopLossLimitPrice
		{
			get
			{
				return SpecifyPriceByPriceType(SLTPOrder.SLL);
			}
		}

		public double TakeProfitPrice
		{
			get
			{
				return SpecifyPriceByPriceType(SLTPOrder.TP);
			}
		}

		public double StopLossTicks
		{
			get
			{
				return SpecifyTickByPriceType(SLTPOrder.SL);
			}
		}

		public double StopLossLimitTicks
		{
			get
			{
				return SpecifyTickByPriceType(SLTPOrder.SLL);
			}
		}

		public double TakeProfitTicks
		{
			get
			{
				return SpecifyTickByPriceType(SLTPOrder.TP);
			}
		}

		public IInstrument Instrument
		{
			get
			{
				return _instrument;
			}
			set
			{
				// Sets the instrument without touching quote subscriptions; SetInstrument is the
				// path that resubscribes.
				_instrument = value;
				if (_instrument != null)
				{
					_instrumentDescription = _instrument.InstrumentDescription;
					InitProductType();
				}
			}
		}

		public string LinkType
		{
			get
			{
				return _linkType;
			}
			set
			{
				_linkType = value;
			}
		}

		public double Offset
		{
			get
			{
				return _offset;
			}
			set
			{
				_offset = value;
			}
		}

		public string TradingExchange
		{
			get
			{
				return _tradingExchange;
			}
			set
			{
				_tradingExchange = value;
			}
		}

		public string Account
		{
			get
			{
				return _account;
			}
			set
			{
				_account = value;
				// Each new account name is looked up again, and the product type is re-corrected
				// for the resolved account.
				ResolveAccount();
			}
		}

		public void ResolveAccount()
		{
			// The result can be null when the name is not found; InitProductType and the price
			// helpers then receive a null account.
			_accountObject = TradeApplication.Instance.TradeManager.AccountsStore.FindAccount(_account);
			InitProductType();
		}

		public Account CurrentAccount
		{
			get
			{
				return _accountObject;
			}
		}

		public bool IsLinked
		{
			get
			{
				return _isLinked;
			}
			set
			{
				_isLinked = value;
			}
		}

		public double BidSpread
		{
			get
			{
				return _bidSpread;
			}
		}

		public double AskSpread
		{
			get
			{
				return _askSpread;
			}
		}

		public double LastPrice
		{
			get
			{
				return _lastPrice;
			}
		}

		public string Message
		{
			get
			{
				return _message;
			}
			set
			{
				// Newlines become spaces so the message stays on one line; null stays null.
				_message = value?.Replace("\n", " ");
			}
		}

		public string Status
		{
			get
			{
				return _status;
			}
			set
			{
				_status = value;
			}
		}

		public TradeApplication Application
		{
			get
			{
				return _application;
			}
		}

		public double Percent
		{
			get
			{
				return _percent;
			}
			set
			{
				_percent = value;
			}
		}

		public double Zero
		{
			get
			{
				return 0.0;
			}
		}

		public double Quantity
		{
			get
			{
				return _quantity;
			}
			set
			{
				_quantity = value;
			}
		}

		public void SetQuantity(double value)
		{
			_quantity = value;
		}

		public double DisclosedQty
		{
			get
			{
				return _disclosedQty;
			}
			set
			{
				_disclosedQty = value;
			}
		}

		public bool IsTrailingStop
		{
			get
			{
				return _isTrailingStop;
			}
			set
			{
				_isTrailingStop = value;
			}
		}

		public double Price
		{
			get
			{
				return _price;
			}
			set
			{
				_price = value;
			}
		}

		public double StopPrice
		{
			get
			{
				return _stopPrice;
			}
			set
			{
				_stopPrice = value;
			}
		}

		public double GetActiveAmount()
		{
			if (!_active)
			{
				return 0.0;
			}
			return Zero;
		}

		public int OrderType
		{
			get
			{
				return _orderType;
			}
			// The setter can rewrite the type just assigned: ProcessAutoIocTif may turn 10073 into
			// 10033, so reading OrderType back can give a different value.
			set
			{
				_orderType = value;
				ProcessAutoIocTif();
			}
		}

		public int Operation
		{
			get
			{
				return _operation;
			}
			set
			{
				_operation = value;
			}
		}

		public int TimeInForce
		{
			get
			{
				return _timeInForce;
			}
			set
			{
				_timeInForce = value;
			}
		}

		public bool Active
		{
			get
			{
				return _active;
			}
			set
			{
				_active = value;
			}
		}

		public bool IsPaused
		{
			get
			{
				return _isPaused;
			}
			set
			{
				_isPaused = value;
			}
		}

		public int PutCall
		{
			get
			{
				// The instrument's own put/call value wins; the stored value shows only when no
				// instrument is set.
				if (Instrument != null)
				{
					return Instrument.PutCall;
				}
				return _putCall;
			}
			set
			{
				_putCall = value;
			}
		}

		public decimal StrikePrice
		{
			get
			{
				// As with PutCall, the stored strike is returned only when there is no instrument.
				if (Instrument != null)
				{
					return (decimal)Instrument.StrikePrice;
				}
				return _strikePrice;
			}
			set
			{
				_strikePrice = value;
			}
		}

		public DateTime ExpiryDate
		{
			get
			{
				return _expiryDate;
			}
			set
			{
				_expiryDate = value;
			}
		}

		public string Identifier
		{
			get
			{
				return _identifier;
			}
		}

		public double StopLoss
		{
			get
			{
				// For every type except 10076 and 10034 the getter turns the stored ticks into a
				// real offset; for those two the tick value is returned unchanged.
				if (OrderType != 10076 && OrderType != 10034)
				{
					return InternalSLTPValueForAllTypes(SLTPOrder.SL);
				}
				return StopLossTicks;
			}
			set
			{
				// NaN skips the conversion and is stored as-is, so an unset value stays NaN
				// instead of going through GetRealOffset.
				if (OrderType != 10076 && OrderType != 10034 && !double.IsNaN(value))
				{
					_offsetStopLoss = InternalOffsetFromSLTPValueForAllTypes(isSL: true, (decimal)value);
				}
				else
				{
					_offsetStopLoss = value;
				}
			}
		}

		public double StopLossLimit
		{
			get
			{
				if (OrderType != 10076 && OrderType != 10034)
				{
					return InternalSLTPValueForAllTypes(SLTPOrder.SLL);
				}
				return StopLossLimitTicks;
			}
			set
			{
				if (OrderType != 10076 && OrderType != 10034 && !double.IsNaN(value))
				{
					_offsetStopLossLimit = InternalOffsetFromSLTPValueForAllTypes(isSL: true, (decimal)value);
				}
				else
				{
					_offsetStopLossLimit = value;
				}
			}
		}

		public double TakeProfit
		{
			get
			{
				if (OrderType != 10076 && OrderType != 10034)
				{
					return InternalSLTPValueForAllTypes(SLTPOrder.TP);
				}
				return TakeProfitTicks;
			}
			set
			{
				if (OrderType != 10076 && OrderType != 10034 && !double.IsNaN(value))
				{
					_offsetTakeProfit = InternalOffsetFromSLTPValueForAllTypes(isSL: false, (decimal)value);
				}
				else
				{
					_offsetTakeProfit = value;
				}
			}
		}

		public Trading.Orders.OrderTemplate StopSettings
		{
			get
			{
				return _stopSettings;
			}
			private set
			{
				_stopSettings = value;
			}
		}

		public void SetInstrument(InstrumentDescription newInstrumentDescription)
		{
			try
			{
				// Must be captured before the Instrument assignment, because the Instrument setter
				// overwrites _instrumentDescription.
				_oldInstrumentDescription = _instrumentDescription;
				// The cache lookup can return null, for example for an unknown description, and
				// later steps check for that.
				Instrument = _application.TradeManager.DCache.Instruments.GetInstrument(newInstrumentDescription);
				if (newInstrumentDescription != null)
				{
					// The old listener is dropped when the description changes or when the new one
					// could not be resolved; a null new description leaves it in place.
					if (Instrument == null || !newInstrumentDescription.Equals(_oldInstrumentDescription))
					{
						// Drops the listener registered for the previous description.
						if (_oldInstrumentDescription != null)
						{
							UnsubscribeFromQuotes(_oldInstrumentDescription);
						}
					}
				}
				_instrumentDescription = newInstrumentDescription;
				if (Instrument != null && Instrument.InstrType == InstrumentTypeEnum.OPTIONS)
				{
					// Keeps the current expiry if the instrument lists it and otherwise falls back
					// to the first listed date. Example: dates Jan, Feb, Mar with ExpiryDate Feb
					// give index 1; ExpiryDate Apr gives index 0, which is Jan.
					List<ExpiryDate> expDates = Instrument.GetAllExpDates();
					ExpiryDate selectedExpDate = default(ExpiryDate);
					if (expDates != null && expDates.Count > 0)
					{
						int expIndex = 0;
						for (int i = 0; i < expDates.Count; i++)
						{
							if (ExpiryDate == expDates[i].Date)
							{
								expIndex = i;
							}
						}
						ExpiryDate = expDates[expIndex].Date;
						selectedExpDate = expDates[expIndex];
					}
					// Strikes are read for the chosen expiry; the current strike is kept when
					// listed, otherwise the first strike is used. With no dates, the default
					// ExpiryDate value is passed.
					List<decimal> strikePrices = Instrument.GetAllStrikePricesSettings(selectedExpDate)?.ConvertAll(x => (decimal)x.StrikePrice);
					if (strikePrices != null && strikePrices.Count > 0)
					{
						int strikeIndex = 0;
						for (int j = 0; j < strikePrices.Count; j++)
						{
							if (StrikePrice == strikePrices[j])
							{
								strikeIndex = j;
							}
						}
						StrikePrice = strikePrices[strikeIndex];
					}
				}
				else if (ExpiryDate == DateTime.MinValue)
				{
					// Non-option instruments that never had an expiry get one day after server
					// time, so the date fields always hold a real value.
					ExpiryDate = Utils.ServerTime.AddDays(1.0);
				}
				// Uses the != operator rather than the Equals check above, and subscribes only
				// after the previous listener was dropped.
				if (Instrument != null && _instrumentDescription != _oldInstrumentDescription)
				{
					SubscribeToQuotes();
				}
				if (Instrument != null)
				{
					TradingExchange = Instrument.TradingExchange;
				}
				// Type 10034 keeps its Price and StopPrice on any instrument change.
				if (OrderType == 10034)
				{
					return;
				}
				// Other types keep their prices when the description is unchanged; type 10031 is
				// reseeded every time.
				if (OrderType != 10031 && _oldInstrumentDescription != null && _oldInstrumentDescription.Equals(_instrumentDescription))
				{
					return;
				}
				double price = 0.0;
				if (Instrument?.LastQuote != null)
				{
					// Operation 10001 seeds from the bid side and any other operation from the ask
					// side; the price becomes 0 when there is no quote.
					price = ((Operation == 10001) ? Instrument.LastQuote.BidSpread(_instrument) : Instrument.LastQuote.AskSpread(_instrument));
				}
				Price = (StopPrice = price);
			}
			catch (Exception ex)
			{
				// Any exception is logged and swallowed, so the order can be left partly updated.
				Utils.LogException(ex, "BasketOrder::SetSymbol");
			}
		}

		public InstrumentDescription Description
		{
			get
			{
				// Before an instrument is resolved, the last description passed to SetInstrument
				// is returned.
				if (_instrument == null)
				{
					return _instrumentDescription;
				}
				return _instrument.InstrumentDescription;
			}
			set
			{
				SetInstrument(value);
			}
		}

		public void UpdateSummary()
		{
			// Needs a non-null Instrument to format the price.
			Message = " " + Quantity.ToString() + " at " + Instrument.formatPrice(Price, true);
		}

		public void UpdateFillSummary(double quantity, double price)
		{
			Message = quantity.ToString("F1") + " at " + Instrument.formatPrice(price, true) + " complete ";
		}

		/// <summary>
		/// Only types 10030 and 10073 are linked: 10030 moves Price and 10073 moves StopPrice. The
		/// link source is the cached bid, ask or last value shifted by Offset. A LinkType of "None"
		/// or any unknown string leaves both prices as they are. Instrument must not be null.
		/// </summary>
		public void RecalculatePrices()
		{
			if (OrderType == 10030)
			{
				if (LinkType == securityGroups[1])
				{
					Price = (double)Instrument.CalculatePrice(BidSpread, (decimal)Offset, false);
					return;
				}
				if (LinkType == securityGroups[2])
				{
					Price = (double)Instrument.CalculatePrice(AskSpread, (decimal)Offset, false);
					return;
				}
				if (LinkType == securityGroups[3])
				{
					Price = (double)Instrument.CalculatePrice(LastPrice, (decimal)Offset, false);
				}
			}
			else if (OrderType == 10073)
			{
				if (LinkType == securityGroups[1])
				{
					StopPrice = (double)Instrument.CalculatePrice(BidSpread, (decimal)Offset, false);
					return;
				}
				if (LinkType == securityGroups[2])
				{
					StopPrice = (double)Instrument.CalculatePrice(AskSpread, (decimal)Offset, false);
					return;
				}
				if (LinkType == securityGroups[3])
				{
					StopPrice = (double)Instrument.CalculatePrice(LastPrice, (decimal)Offset, false);
				}
			}
		}

		public event EventHandler Changed
		{
			add
			{
				// Lock-free add: the combined delegate is stored only if _changed still holds the
				// value it was built from; otherwise the loop retries with the new value.
				EventHandler eventHandler = _changed;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref _changed, value2, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
			remove
			{
				// Same compare-and-swap retry as add, using Delegate.Remove.
				EventHandler eventHandler = _changed;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref _changed, value2, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
		}

		public void RaiseChanged()
		{
			if (_changed != null)
			{
				// Called with null event data; listeners get only the sender.
				_changed(this, null);
			}
		}

		private double InternalSLTPValueForAllTypes(SLTPOrder orderType)
		{
			// num is the base price and num2 the order price passed to GetRealOffset. For type
			// 10034, Price is first turned into ticks, and StopPrice stands in as the order price
			// only for type 10073.
			double num = ((OrderType != 10034) ? Price : ((double)Utils.TicksFromRoundedOffset(Instrument, CurrentAccount, Operation, (decimal)Price, false, false)));
			double num2 = ((OrderType == 10073) ? StopPrice : Price);
			double result = double.NaN;
			switch (orderType)
			{
			case SLTPOrder.SL:
				result = StopLossTicks;
				break;
			case SLTPOrder.SLL:
				result = StopLossLimitTicks;
				// For the stop-loss limit, both the base and the order price become the computed
				// stop-loss price, so the limit is measured from the stop rather than from the
				// entry.
				num = (num2 = StopLossPrice);
				break;
			case SLTPOrder.TP:
				result = TakeProfitTicks;
				break;
			}
			if (!double.IsNaN(result))
			{
				return (double)Utils.GetRealOffsetForSLorTP(orderType, (decimal)result, Instrument, CurrentAccount, OrderType, Operation, num, num2, true);
			}
			// NaN ticks, for example with no SlTpHolder, come back as NaN without calling
			// GetRealOffset.
			return result;
		}

		private double InternalOffsetFromSLTPValueForAllTypes(bool isSL, decimal offset)
		{
			if (OrderType == 10034)
			{
				Utils.TicksFromRoundedOffset(Instrument, CurrentAccount, Operation, (decimal)Price, false, false);
			}
			// Type 10073 measures from StopPrice and all other types from Price.
			double orderPrice = ((OrderType == 10073) ? StopPrice : Price);
			return (double)Utils.GetRealOffset(isSL, offset, Instrument, CurrentAccount, OrderType, Operation, Price, orderPrice, true, false);
		}

		private double SpecifyPriceByPriceType(SLTPOrder orderType)
		{
			OrderTriggerState triggerState = SlTpHolder;
			double num = double.NaN;
			if (triggerState != null)
			{
				double price;
				// The base price depends on the type: StopPrice for 10073, Price shifted by ticks
				// for 10034, the live ask side (Operation 10000) or bid side for 10031, and Price
				// otherwise.
				if (OrderType == 10073)
				{
					price = StopPrice;
				}
				else if (OrderType == 10034)
				{
					price = (double)Utils.OffsetPriceByTicks(_instrument, _accountObject, _operation, (decimal)Price, false);
				}
				else if (OrderType == 10031)
				{
					price = ((Operation == 10000) ? AskSpread : BidSpread);
				}
				else
				{
					price = Price;
				}
				double num3 = double.NaN;
				OffsetType offsetType = OffsetType.Absolute;
				double num4 = 1.0;
				switch (orderType)
				{
				case SLTPOrder.SL:
					num3 = triggerState.StopPrice;
					offsetType = triggerState.StopTriggerType;
					// The sign sets the direction away from the base: stop loss is negative for
					// Operation 10000 and positive otherwise, take profit the reverse. Example:
					// Operation 10000, base 100, non-absolute stop 5 calls CalculatePrice(100,
					// -5).
					num4 = ((Operation == 10000) ? (-1) : 1);
					break;
				case SLTPOrder.SLL:
					// The limit is measured from the computed stop-loss price with a sign of 1, so
					// the stored limit value carries its own direction.
					price = StopLossPrice;
					num3 = triggerState.LimitPrice;
					offsetType = triggerState.StopTriggerType;
					break;
				case SLTPOrder.TP:
					num3 = triggerState.TrailingPrice;
					offsetType = triggerState.LimitTriggerType;
					num4 = ((Operation == 10000) ? 1 : (-1));
					break;
				}
				if (!double.IsNaN(price) && !double.IsNaN(num3))
				{
					// Absolute values are already prices and are returned unchanged; other offset
					// types are applied to the base price through CalculatePrice.
					num = ((offsetType == OffsetType.Absolute) ? num3 : ((double)_instrument.CalculatePrice(price, (decimal)num3 * (decimal)num4, true)));
				}
			}
			return num;
		}

		private double SpecifyTickByPriceType(SLTPOrder orderType)
		{
			OrderTriggerState triggerState = SlTpHolder;
			double num = double.NaN;
			if (triggerState != null)
			{
				double price;
				if (OrderType == 10031)
				{
					// Same base choice as the price helper for 10031 and Price for all other
					// types; unlike the price helper, there is no special case for 10073 or 10034.
					price = ((Operation == 10000) ? AskSpread : BidSpread);
				}
				else
				{
					price = Price;
				}
				double num3 = double.NaN;
				OffsetType offsetType = OffsetType.Absolute;
				switch (orderType)
				{
				case SLTPOrder.SL:
					num3 = triggerState.StopPrice;
					offsetType = triggerState.StopTriggerType;
					break;
				case SLTPOrder.SLL:
					price = StopLossPrice;
					num3 = triggerState.LimitPrice;
					offsetType = triggerState.StopTriggerType;
					break;
				case SLTPOrder.TP:
					num3 = triggerState.TrailingPrice;
					offsetType = triggerState.LimitTriggerType;
					break;
				}
				if (!double.IsNaN(price) && !double.IsNaN(num3))
				{
					// A non-absolute value is taken to be ticks already and is returned unchanged.
					if (offsetType != OffsetType.Absolute)
					{
						num = num3;
					}
					else
					{
						// An absolute price becomes ticks from the base. Example: base 100 and an
						// absolute stop at 98 calls CaclulateTicks(100, -2).
						double num4 = (double)_instrument.CaclulateTicks(price, (decimal)num3 - (decimal)price, false);
						// For the limit, the sign is flipped when the limit lies above the stop
						// for Operation 10000 or below it for Operation 10001.
						if (orderType == SLTPOrder.SLL && ((Operation == 10000 && num3 > price) || (Operation == 10001 && num3 < price)))
						{
							num4 = 0.0 - num4;
						}
						return num4;
					}
				}
			}
			return num;
		}

		public bool SubscribeToQuotes()
		{
			if (_instrument != null)
			{
				_instrument?.SubscribeListener(this, SubscriptionFlags.Quote1, SubscriptionSource.Default);
				// Seeds the cached bid, ask and last values from the latest quote so linked prices
				// can be computed before the first newQuote arrives.
				_quote = _instrument.LastQuote;
				if (_quote != null)
				{
					_bidSpread = _quote.BidSpread(_instrument);
					_askSpread = _quote.AskSpread(_instrument);
					_lastPrice = _instrument.Level1.getLastPrice(_accountObject);
				}
				return true;
			}
			// False means no instrument is set and nothing was registered.
			return false;
		}

		public bool UnsubscribeFromQuotes(InstrumentDescription descr = null)
		{
			// An explicit description lets SetInstrument drop the listener for the previous
			// instrument after _instrument has already moved on.
			InstrumentDescription instrumentDescription = descr ?? _instrument?.InstrumentDescription;
			if (instrumentDescription != null)
			{
				// Goes through the trade manager by description, so it works even when the
				// instrument object is no longer held.
				_application.TradeManager.UnsubscribeListener(instrumentDescription, this, SubscriptionFlags.Quote1, SubscriptionSource.Default);
				return true;
			}
			return false;
		}

		public virtual void newQuote(QuoteMessage mess)
		{
			// Only messages of type 1 are handled; they are cast to Quote1Message, and every other
			// type is ignored without raising Changed.
			if (mess.Type == 1)
			{
				Quote1Message quote1Message = (Quote1Message)mess;
				_bidSpread = quote1Message.BidSpread(_instrument);
				_askSpread = quote1Message.AskSpread(_instrument);
				_lastPrice = _instrument.Level1.getLastPrice(_accountObject);
				_quote = quote1Message;
				if (OrderType != 10034)
				{
					// A zero Price or StopPrice is taken as unset and filled from the bid side for
					// Operation 10001, otherwise from the ask side; non-zero values are kept.
					if (Price == 0.0)
					{
						Price = ((Operation == 10001) ? _bidSpread : _askSpread);
					}
					if (StopPrice == 0.0)
					{
						StopPrice = ((Operation == 10001) ? _bidSpread : _askSpread);
					}
				}
				else
				{
					Utils.GetPrecisionAndIncrement(_instrument, out var precision, out var orderMinPriceStep, true, -1.0, -1, -1, -1, -1.0, -1, null);
					// For type 10034 the minimum is the instrument's price step times its
					// PriceIncKoef; a Price below that in ticks is replaced by 0.1 when fractional
					// forex ticks are in use, otherwise by 1.
					decimal num = orderMinPriceStep * _instrument.getInstrumentTypeSettings().PriceIncKoef;
					if (Utils.TicksFromAbsoluteOffset(Instrument, CurrentAccount, Operation, (decimal)Price, false) < num)
					{
						Price = ((Utils.OffsetMode == OffsetModeView.TicksFractionalForForex && _instrument.AllowUseFractinalTicksForForex) ? 0.1 : 1.0);
					}
				}
				// Linked prices are updated before listeners are told, so Changed handlers see the
				// new Price and StopPrice.
				RecalculatePrices();
				RaiseChanged();
			}
		}

		public void CopyTo(BasketOrder basketOrder)
		{
			if (basketOrder == null)
			{
				return;
			}
			// Fields are written directly, bypassing setters, so the target's account is not
			// looked up again and no quote subscription is made for the copied instrument.
			// Identifier, _instrumentDescription, Changed subscribers, FancyOrder and Factor are
			// left as the target had them.
			basketOrder._accountObject = CurrentAccount;
			basketOrder._dateFormat = _dateFormat;
			basketOrder._expiryDate = _expiryDate;
			basketOrder._account = _account;
			basketOrder._active = _active;
			basketOrder._askSpread = _askSpread;
			basketOrder._bidSpread = _bidSpread;
			basketOrder._status = _status;
			basketOrder._instrument = _instrument;
			basketOrder._lastPrice = _lastPrice;
			basketOrder._linkType = _linkType;
			basketOrder._isPaused = _isPaused;
			basketOrder._offset = _offset;
			basketOrder._operation = _operation;
			basketOrder._percent = _percent;
			basketOrder._price = _price;
			basketOrder._quantity = _quantity;
			basketOrder._message = _message;
			basketOrder._stopPrice = _stopPrice;
			basketOrder._isLinked = _isLinked;
			basketOrder._timeInForce = _timeInForce;
			// Goes through the setter, which runs ProcessAutoIocTif; the next two assignments then
			// replace whatever that derived with the source's values.
			basketOrder.OrderType = OrderType;
			basketOrder.AutoIocOriginalType = AutoIocOriginalType;
			basketOrder.StopSettings = StopSettings;
			basketOrder._isTrailingStop = _isTrailingStop;
			basketOrder._quote = _quote;
			// securityGroups, SlTpHolder and StopSettings are shared by reference, so a later
			// change to one of them through either order shows in both.
			basketOrder.securityGroups = securityGroups;
			basketOrder.Tag = Tag;
			basketOrder._putCall = _putCall;
			basketOrder._offsetStopLoss = _offsetStopLoss;
			basketOrder._offsetStopLossLimit = _offsetStopLossLimit;
			basketOrder._strikePrice = _strikePrice;
			basketOrder._offsetTakeProfit = _offsetTakeProfit;
			basketOrder.TradingExchange = TradingExchange;
			basketOrder.DisclosedQty = DisclosedQty;
			basketOrder.productType = productType;
			basketOrder.SlTpHolder = SlTpHolder;
			// Each parameter is cloned so edits to one order's parameters do not reach the other;
			// a null source list leaves the target's list untouched.
			if (advancedOrdersParameters != null)
			{
				basketOrder.advancedOrdersParameters = new ArrayList();
				foreach (DynProperty advancedOrdersParameter in advancedOrdersParameters)
				{
					basketOrder.advancedOrdersParameters.Add(advancedOrdersParameter.Clone());
				}
			}
		}

		public bool IsEquivalentTo(BasketOrder basketOrder)
		{
			if (basketOrder == null)
			{
				return false;
			}
			if (basketOrder == this)
			{
				return true;
			}
			// Doubles are compared with Equals, so two NaN values count as equal. _dateFormat and
			// securityGroups are compared by reference, which holds after CopyTo. Product type,
			// SlTpHolder, advanced parameters, StopSettings and the cached quote values take no
			// part in the comparison.
			if (basketOrder._dateFormat == _dateFormat && basketOrder._expiryDate == _expiryDate && basketOrder._account == _account && basketOrder._active == _active && basketOrder._status == _status && basketOrder._instrument == _instrument && basketOrder._linkType == _linkType && basketOrder._isPaused == _isPaused && basketOrder._offset.Equals(_offset) && basketOrder._operation == _operation && basketOrder._percent.Equals(_percent) && basketOrder._price.Equals(_price) && basketOrder._quantity.Equals(_quantity) && basketOrder._message == _message && basketOrder._stopPrice.Equals(_stopPrice) && basketOrder._isLinked == _isLinked && basketOrder._timeInForce == _timeInForce && basketOrder.OrderType == OrderType && basketOrder._isTrailingStop == _isTrailingStop && basketOrder.securityGroups == securityGroups && basketOrder.Tag == Tag && basketOrder._putCall == _putCall && basketOrder._offsetStopLoss.Equals(_offsetStopLoss) && basketOrder._offsetStopLossLimit.Equals(_offsetStopLossLimit) && basketOrder._strikePrice == _strikePrice && basketOrder._offsetTakeProfit.Equals(_offsetTakeProfit) && basketOrder.TradingExchange == TradingExchange)
			{
				return basketOrder.DisclosedQty.Equals(DisclosedQty);
			}
			return false;
		}

		public XmlElement ToXml()
		{
			try
			{
				XmlElement xmlElement = SettingsXmlStore.XmlDocumentProvider.CreateElement("basketOrderElement");
				// A null Description or Account makes these calls throw; the catch below then
				// returns null instead of an element.
				xmlElement.SetAttribute("Symbol", Description.Serialize());
				xmlElement.SetAttribute("Active", Active.ToString());
				// Numbers are written with the current culture's ToString; FromXml reads most of
				// them back through Utils.ParseNumber.
				xmlElement.SetAttribute("Price", Price.ToString());
				xmlElement.SetAttribute("Operation", Operation.ToString());
				xmlElement.SetAttribute("Type", OrderType.ToString());
				xmlElement.SetAttribute("Quantity", Quantity.ToString());
				xmlElement.SetAttribute("TIF", TimeInForce.ToString());
				xmlElement.SetAttribute("Account", Account.ToString());
				xmlElement.SetAttribute("Percent", Percent.ToString());
				xmlElement.SetAttribute("StopPrice", StopPrice.ToString());
				xmlElement.SetAttribute("LinkType", LinkType.ToString());
				xmlElement.SetAttribute("Offset", Offset.ToString());
				xmlElement.SetAttribute("PutCall", PutCall.ToString());
				// The expiry is split into parts; FromXml requires year, month and day, and treats
				// hour, minute and second as optional.
				xmlElement.SetAttribute("ExpiryDate.Year", ExpiryDate.Year.ToString());
				xmlElement.SetAttribute("ExpiryDate.Month", ExpiryDate.Month.ToString());
				xmlElement.SetAttribute("ExpiryDate.Day", ExpiryDate.Day.ToString());
				xmlElement.SetAttribute("StrikePrice", StrikePrice.ToString());
				xmlElement.SetAttribute("TradingExchange", TradingExchange.ToString());
				xmlElement.SetAttribute("productType", productType.ToString());
				xmlElement.SetAttribute("SLoffset", _offsetStopLoss.ToString());
				xmlElement.SetAttribute("SLLoffset", _offsetStopLossLimit.ToString());
				xmlElement.SetAttribute("TPoffset", _offsetTakeProfit.ToString());
				xmlElement.SetAttribute("IsTrailingStop", IsTrailingStop.ToString());
				xmlElement.SetAttribute("DisclosedQty", DisclosedQty.ToString());
				xmlElement.SetAttribute("ExpiryDate.Hour", ExpiryDate.Hour.ToString());
				xmlElement.SetAttribute("ExpiryDate.Minute", ExpiryDate.Minute.ToString());
				xmlElement.SetAttribute("ExpiryDate.Second", ExpiryDate.Second.ToString());
				if (SlTpHolder != null)
				{
					// Only the stop and take-profit values and their types are written; LimitPrice
					// is not stored.
					xmlElement.SetAttribute("SlTpHolder.StopLossPriceValue", SlTpHolder.StopPrice.ToString());
					xmlElement.SetAttribute("SlTpHolder.StopLossPriceType", ((int)SlTpHolder.StopTriggerType).ToString());
					xmlElement.SetAttribute("SlTpHolder.TakeProfitPriceValue", SlTpHolder.TrailingPrice.ToString());
					xmlElement.SetAttribute("SlTpHolder.TakeProfitPriceType", ((int)SlTpHolder.LimitTriggerType).ToString());
				}
				if (advancedOrdersParameters != null)
				{
					XmlElement xmlElement2 = SettingsXmlStore.XmlDocumentProvider.CreateElement("advancedParameters");
					foreach (DynProperty advancedOrdersParameter in advancedOrdersParameters)
					{
						XmlElement xmlElement3 = (XmlElement)advancedOrdersParameter.ToXmlNode();
						// EnabledWhenFalse is written as "Enabled" and EnabledWhenTrue as
						// "Visible"; FromXml reads them back under the same names.
						xmlElement3.SetAttribute("Enabled", advancedOrdersParameter.EnabledWhenFalse.ToString());
						xmlElement3.SetAttribute("Visible", advancedOrdersParameter.EnabledWhenTrue.ToString());
						xmlElement2.AppendChild(xmlElement3);
					}
					xmlElement.AppendChild(xmlElement2);
				}
				return xmlElement;
			}
			catch (Exception ex)
			{
				Utils.LogException(ex, "BasketOrder::ToXml");
				return null;
			}
		}

		public static BasketOrder FromXml(XmlElement xml)
		{
			// Always returns an order, never null: null input gives a default order, and a parse
			// failure gives the order with the fields set up to that point.
			BasketOrder basketOrder = new BasketOrder(null, TradeApplication.Instance);
			try
			{
				if (xml == null)
				{
					return basketOrder;
				}
				if (xml.Attributes["Symbol"] != null)
				{
					InstrumentDescription instrType = NumberFormatter.DeserializeInstrument(xml.Attributes["Symbol"].Value);
					// The instrument is resolved before the account, so setting Account afterwards
					// re-corrects the product type against both.
					basketOrder.SetInstrument(instrType);
				}
				if (xml.Attributes["Account"] != null)
				{
					basketOrder.Account = xml.Attributes["Account"].Value;
				}
				if (xml.Attributes["Active"] != null && bool.TryParse(xml.Attributes["Active"].Value, out var result))
				{
					basketOrder.Active = result;
				}
				if (xml.Attributes["Price"] != null)
				{
					basketOrder.Price = Utils.ParseNumber(xml.Attributes["Price"].Value);
				}
				if (xml.Attributes["Operation"] != null && int.TryParse(xml.Attributes["Operation"].Value, out var result2))
				{
					basketOrder.Operation = result2;
				}
				if (xml.Attributes["Type"] != null && int.TryParse(xml.Attributes["Type"].Value, out var result3))
				{
					// Set after Operation so that ProcessAutoIocTif, which runs in the OrderType
					// setter, builds any StopSettings with the stored side.
					basketOrder.OrderType = result3;
				}
				if (xml.Attributes["Quantity"] != null)
				{
					basketOrder.Quantity = Utils.ParseNumber(xml.Attributes["Quantity"].Value);
				}
				if (xml.Attributes["TIF"] != null && int.TryParse(xml.Attributes["TIF"].Value, out var result4))
				{
					basketOrder.TimeInForce = result4;
					// TimeInForce is read after the type, so the template built by the OrderType
					// setter still holds the old value and is patched here.
					if (basketOrder.StopSettings != null)
					{
						basketOrder.StopSettings.FirstIndex = result4;
					}
				}
				if (xml.Attributes["Percent"] != null)
				{
					basketOrder.Percent = Utils.ParseNumber(xml.Attributes["Percent"].Value);
				}
				if (xml.Attributes["StopPrice"] != null)
				{
					double num2 = Utils.ParseNumber(xml.Attributes["StopPrice"].Value);
					// A NaN stop price is stored as 0, which newQuote then treats as unset and
					// fills from the live quote.
					basketOrder.StopPrice = (double.IsNaN(num2) ? 0.0 : num2);
				}
				if (xml.Attributes["LinkType"] != null)
				{
					basketOrder.LinkType = xml.Attributes["LinkType"].Value;
				}
				if (xml.Attributes["TradingExchange"] != null)
				{
					basketOrder.TradingExchange = xml.Attributes["TradingExchange"].Value;
				}
				if (xml.Attributes["Offset"] != null && double.TryParse(xml.Attributes["Offset"].Value, out var result5))
				{
					basketOrder.Offset = result5;
				}
				if (xml.Attributes["PutCall"] != null && int.TryParse(xml.Attributes["PutCall"].Value, out var result6))
				{
					basketOrder.PutCall = result6;
				}
				if (xml.Attributes["ExpiryDate.Year"] != null && xml.Attributes["ExpiryDate.Month"] != null && xml.Attributes["ExpiryDate.Day"] != null)
				{
					int.TryParse(xml.Attributes["ExpiryDate.Year"].Value, out var result7);
					int.TryParse(xml.Attributes["ExpiryDate.Month"].Value, out var result8);
					int.TryParse(xml.Attributes["ExpiryDate.Day"].Value, out var result9);
					int result10 = 0;
					int result11 = 0;
					int result12 = 0;
					if (xml.Attributes["ExpiryDate.Hour"] != null)
					{
						int.TryParse(xml.Attributes["ExpiryDate.Hour"].Value, out result10);
					}
					if (xml.Attributes["ExpiryDate.Minute"] != null)
					{
						int.TryParse(xml.Attributes["ExpiryDate.Minute"].Value, out result11);
					}
					if (xml.Attributes["ExpiryDate.Second"] != null)
					{
						int.TryParse(xml.Attributes["ExpiryDate.Second"].Value, out result12);
					}
					// A failed TryParse leaves a part at 0. A date such as year 0 makes the
					// DateTime constructor throw, which ends parsing here through the catch.
					basketOrder.ExpiryDate = new DateTime(result7, result8, result9, result10, result11, result12);
				}
				if (xml.Attributes["StrikePrice"] != null)
				{
					double num13 = Utils.ParseNumber(xml.Attributes["StrikePrice"].Value);
					if (!double.IsNaN(num13))
					{
						basketOrder.StrikePrice = (decimal)num13;
					}
				}
				if (xml.Attributes["SLoffset"] != null)
				{
					// Offsets are written to the fields directly and skip the StopLoss setters, so
					// the stored values are not converted again.
					basketOrder._offsetStopLoss = Utils.ParseNumber(xml.Attributes["SLoffset"].Value);
				}
				if (xml.Attributes["SLLoffset"] != null)
				{
					basketOrder._offsetStopLossLimit = Utils.ParseNumber(xml.Attributes["SLLoffset"].Value);
				}
				if (xml.Attributes["TPoffset"] != null)
				{
					basketOrder._offsetTakeProfit = Utils.ParseNumber(xml.Attributes["TPoffset"].Value);
				}
				if (xml.Attributes["IsTrailingStop"] != null && bool.TryParse(xml.Attributes["IsTrailingStop"].Value, out var result13))
				{
					basketOrder.IsTrailingStop = result13;
				}
				if (xml.Attributes["DisclosedQty"] != null)
				{
					basketOrder.DisclosedQty = Utils.ParseNumber(xml.Attributes["DisclosedQty"].Value);
				}
				if (xml.Attributes["SlTpHolder.StopLossPriceValue"] != null && xml.Attributes["SlTpHolder.StopLossPriceType"] != null && xml.Attributes["SlTpHolder.TakeProfitPriceValue"] != null && xml.Attributes["SlTpHolder.TakeProfitPriceType"] != null)
				{
					// int.Parse throws on a non-numeric type, which ends parsing through the
					// catch. LimitPrice is not restored.
					basketOrder.SlTpHolder = new OrderTriggerState
					{
						StopPrice = Utils.ParseNumber(xml.Attributes["SlTpHolder.StopLossPriceValue"].Value),
						StopTriggerType = (OffsetType)int.Parse(xml.Attributes["SlTpHolder.StopLossPriceType"].Value),
						TrailingPrice = Utils.ParseNumber(xml.Attributes["SlTpHolder.TakeProfitPriceValue"].Value),
						LimitTriggerType = (OffsetType)int.Parse(xml.Attributes["SlTpHolder.TakeProfitPriceType"].Value)
					};
				}
				if (xml.Attributes["productType"] != null && Enum.TryParse<ProductType>(xml.Attributes["productType"].Value, out var result14))
				{
					basketOrder.productType = result14;
				}
				foreach (XmlNode childNode in xml.ChildNodes)
				{
					if (childNode.Name != "advancedParameters")
					{
						continue;
					}
					// The parameter list starts from a new instance of the order's type, so only
					// names it defines are restored and unknown saved names are skipped.
					OrderTypeBase defaultOrderType = TradeApplication.Instance.TradeManager.sessionCalendar.FindOrderType(basketOrder.OrderType).CreateNew();
					basketOrder.advancedOrdersParameters = defaultOrderType.Properties;
					foreach (XmlNode childNode2 in childNode.ChildNodes)
					{
						DynProperty param = new DynProperty(childNode2);
						DynProperty param2 = DynProperty.FindProperty(basketOrder.advancedOrdersParameters, param.Name);
						if (param2 == null)
						{
							continue;
						}
						param2.Value = param.Value;
						if (childNode2.Attributes["Enabled"] != null)
						{
							bool.TryParse(childNode2.Attributes["Enabled"].Value, out param2.EnabledWhenFalse);
						}
						if (childNode2.Attributes["Visible"] != null)
						{
							bool.TryParse(childNode2.Attributes["Visible"].Value, out param2.EnabledWhenTrue);
						}
					}
				}
				return basketOrder;
			}
			catch (Exception ex)
			{
				Utils.LogException(ex, "BasketOrder::FromXml");
				return basketOrder;
			}
		}

		public List<ProductType> GetAvailableProductTypes()
		{
			List<ProductType> list = RiskPlan.GetAvailableProductTypes(_accountObject, _instrument);
			if (list == null)
			{
				// Falls back to a one-item list with the active product type when the risk plan
				// offers none.
				list = new List<ProductType> { Utils.ActiveProductType };
			}
			return list;
		}

		private void InitProductType()
		{
			// Works with a null account or instrument as passed; the corrected type replaces the
			// current one.
			productType = RiskPlan.CorrectProductType(_accountObject, Instrument, productType);
		}

		public override string ToString()
		{
			try
			{
				return "<basket>";
			}
			catch
			{
				return "";
			}
		}

		private void ProcessAutoIocTif()
		{
			// Clears both derived values first, so they never survive a type change.
			AutoIocOriginalType = null;
			StopSettings = null;
			// Without a good heartbeat the type is kept as assigned and no template is built.
			if (!Utils.IsHeartbeatOk)
			{
				return;
			}
			switch (_orderType)
			{
			case 10073:
				// Type 10073 is swapped for 10033 and the original is remembered in
				// AutoIocOriginalType.
				_orderType = 10033;
				AutoIocOriginalType = 10073;
				break;
			case 10076:
				// Type 10076 keeps its type but gets a template from the current Operation and
				// TimeInForce, so those should be set before OrderType.
				StopSettings = new Trading.Orders.OrderTemplate
				{
					SecondIndex = Operation,
					ThirdIndex = 10033,
					Tolerance = Utils.SelectedIndex,
					FirstIndex = TimeInForce,
					FourthIndex = 10030
				};
				break;
			}
		}

		public void Dispose()
		{
			// Releases the listener for the current instrument's description; without one, nothing
			// happens.
			UnsubscribeFromQuotes();
		}
	}
}
