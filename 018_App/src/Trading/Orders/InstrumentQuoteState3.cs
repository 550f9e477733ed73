/*
 * Keeps one instrument's running day statistics separately for bid, ask and trade quotes, and
 * reads them back as numbers or display text. Update routes each incoming message by its type.
 * Level-one messages move the bid and ask open, high, low and tick counts. Trade messages move the
 * trade side and volume. Day-bar messages overwrite one side's values outright and, for the bar
 * whose type equals the instrument's HistoryType, also set open interest, settlements, reference
 * price and the multi-week ranges. Price getters pick a side by a type code and can adjust bid and
 * ask through the account's spread plan, while BuildDayBars writes the current state back out as
 * three day-bar messages.
 */
using System;
using System.Collections.Generic;
using bq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
namespace Trading.Orders;
public partial class InstrumentQuoteState3
{
	/// <summary>
	/// Supplies HistoryType, which chooses the side the current-value getters report and the day
	/// bar that carries the session-wide fields, and does all price formatting; most members
	/// dereference it without a null check.
	/// </summary>
	private readonly Trading.Orders.IInstrument instrument;
	/// <summary>
	/// Shared by every instance and filled by the static constructor; each getter that returns
	/// not-available text reads it at call time, so calling LoadNotAvailableText changes what all
	/// instances show.
	/// </summary>
	private static string notAvailableText;
	/// <summary>
	/// Venues are stored as received, even while frozen; a null or empty venue reads back as the
	/// not-available text.
	/// </summary>
	private string askVenue;
	private string bidVenue;
	private string lastVenue;
	/// <summary>
	/// Tick counts start at 0; level-one and trade messages increment them, and a day bar that
	/// carries Ticks replaces them outright.
	/// </summary>
	private long bidTickCount;
	private long askTickCount;
	private long tradeTickCount;
	/// <summary>
	/// Replaced from trade messages even while frozen, and from the day bar whose type equals
	/// HistoryType; nothing here resets it.
	/// </summary>
	private long openInterest;
	public long OpenInterest => openInterest;
	/// <summary>
	/// NaN means the value is not known yet: opens are filled only while NaN, the high and low
	/// helpers treat NaN as no bound so far, and BuildDayBars leaves NaN fields unset.
	/// </summary>
	private double bidOpen = double.NaN;
	private double askOpen = double.NaN;
	private double tradeOpen = double.NaN;
	private double bidHigh = double.NaN;
	private double askHigh = double.NaN;
	private double tradeHigh = double.NaN;
	private double bidLow = double.NaN;
	private double askLow = double.NaN;
	private double tradeLow = double.NaN;
	private double bidPrevClose = double.NaN;
	private double askPrevClose = double.NaN;
	private double tradePrevClose = double.NaN;
	private double bidTodayClose = double.NaN;
	private double askTodayClose = double.NaN;
	private double tradeTodayClose = double.NaN;
	/// <summary>
	/// Read only by BuildDayBars, as a condition: the bar's LastPrice is written only after a day
	/// bar has supplied a non-NaN last price.
	/// </summary>
	private double lastTradePrice = double.NaN;
	private double settlementPrice = double.NaN;
	public double SettlementPrice => settlementPrice;
	/// <summary>
	/// Bid and ask volumes change only from day bars; trade volume also grows with each trade
	/// message.
	/// </summary>
	private double bidVolume = double.NaN;
	private double askVolume = double.NaN;
	private double tradeVolume = double.NaN;
	private double prevSettlementPrice = double.NaN;
	public double PrevSettlementPrice => prevSettlementPrice;
	/// <summary>
	/// Null until a day bar of the HistoryType type supplies it; until then the matching text
	/// property shows the not-available text.
	/// </summary>
	private double? fiftyTwoWeekHighPrice;
	public double? FiftyTwoWeekHighPrice
	{
		get
		{
			return fiftyTwoWeekHighPrice;
		}
		private set
		{
			fiftyTwoWeekHighPrice = value;
		}
	}
	public string FiftyTwoWeekHighText
	{
		get
		{
			if (!FiftyTwoWeekHighPrice.HasValue)
			{
				return notAvailableText;
			}
			return FormatPriceText(FiftyTwoWeekHighPrice.Value);
		}
	}
	private double? fiftyTwoWeekLowPrice;
	public double? FiftyTwoWeekLowPrice
	{
		get
		{
			return fiftyTwoWeekLowPrice;
		}
		private set
		{
			fiftyTwoWeekLowPrice = value;
		}
	}
	public string FiftyTwoWeekLowText
	{
		get
		{
			if (!FiftyTwoWeekLowPrice.HasValue)
			{
				return notAvailableText;
			}
			return FormatPriceText(FiftyTwoWeekLowPrice.Value);
		}
	}
	private double? high13WeekPrice;
	public double? High13WeekPrice
	{
		get
		{
			return high13WeekPrice;
		}
		private set
		{
			high13WeekPrice = value;
		}
	}
	private double? low13WeekPrice;
	public double? Low13WeekPrice
	{
		get
		{
			return low13WeekPrice;
		}
		private set
		{
			low13WeekPrice = value;
		}
	}
	private double? high26WeekPrice;
	public double? High26WeekPrice
	{
		get
		{
			return high26WeekPrice;
		}
		private set
		{
			high26WeekPrice = value;
		}
	}
	private double? low26WeekPrice;
	public double? Low26WeekPrice
	{
		get
		{
			return low26WeekPrice;
		}
		private set
		{
			low26WeekPrice = value;
		}
	}
	/// <summary>
	/// Stays NaN until the HistoryType day bar supplies it, so ReferencePriceText shows the
	/// not-available text before that.
	/// </summary>
	private double referencePrice = double.NaN;
	public double ReferencePrice
	{
		get
		{
			return referencePrice;
		}
		private set
		{
			referencePrice = value;
		}
	}
	public string ReferencePriceText => FormatPriceText(ReferencePrice);
	/// <summary>
	/// Created empty by the constructor and not replaced anywhere in this class, so GetDayInfo and
	/// GetExtraFieldsUsage do not return null.
	/// </summary>
	private QuoteDelaySettings dayStats;
	public QuoteDelaySettings DayStats
	{
		get
		{
			return dayStats;
		}
		private set
		{
			dayStats = value;
		}
	}
	// The quote delays of the instrument's day (DayStats).
	public QuoteDelaySettings GetDayInfo() { return DayStats; }
	// The snapshot's name for the same delays: a kind of quotes is delayed when its delay is above 0.
	public QuoteDelaySettings GetExtraFieldsUsage() { return DayStats; }
	public double? GetHigh52() { return FiftyTwoWeekHighPrice; }
	public double? GetLow52() { return FiftyTwoWeekLowPrice; }
	// The day's prices, counts and sources under the watchlist's names.
	public double GetClose(Account account) { return GetTodayClosePrice(account); }
	public string StrClose(Account account) { return FormatPriceText(GetTodayClosePrice(account)); }
	public string StrReferencePrice() { return ReferencePriceText; }
	public double GetVolume() { return CurrentVolume; }
	public long GetTicks() { return CurrentTickCount; }
	// The watchlist row's lower-case names of the same values.
	public long getOpenInterest() { return OpenInterest; }
	public double? getHigh52() { return GetHigh52(); }
	public double? getLow52() { return GetLow52(); }
	public double getPrevSettlementPrice() { return PrevSettlementPrice; }
	public double getReferencePrice() { return ReferencePrice; }
	/// <summary>
	/// Null means the halt state is unknown; the update steps neither set nor read it.
	/// </summary>
	private bool? isHalted;
	public bool? IsHalted
	{
		get
		{
			return isHalted;
		}
		set
		{
			isHalted = value;
		}
	}
	private bool isDelayed;
	public bool IsDelayed
	{
		get
		{
			return isDelayed;
		}
		set
		{
			isDelayed = value;
		}
	}
	/// <summary>
	/// The instrument's quotes come as snapshots rather than a stream (set from the entitlements).
	/// </summary>
	public bool? IsSnapshot { get; set; }
	/// <summary>
	/// Level-one quotes may be subscribed to for the instrument (set from the entitlements).
	/// </summary>
	public bool AllowSubscribeL1 { get; set; }
	/// <summary>
	/// When true, quote and trade messages stop moving the day statistics, though venues and open
	/// interest still update; day bars are applied regardless of this flag.
	/// </summary>
	private bool isFrozen;
	public bool IsFrozen
	{
		get
		{
			return isFrozen;
		}
		set
		{
			isFrozen = value;
		}
	}
	/// <summary>
	/// Every price starts at NaN and every count at 0, so the price text getters show the
	/// not-available text until messages arrive.
	/// </summary>
	public InstrumentQuoteState3(Trading.Orders.IInstrument instrument)
	{
		this.instrument = instrument;
		DayStats = new QuoteDelaySettings();
	}
	/// <summary>
	/// Runs once before the type is first used, so the shared text is in place before any getter
	/// can return it.
	/// </summary>
	static InstrumentQuoteState3()
	{
		LoadNotAvailableText();
	}
	/// <summary>
	/// Messages of any other type fall through all branches and are ignored without error.
	/// </summary>
	public void Update(QuoteMessage mess)
	{
		if (mess is Quote1Message q1Mess)
		{
			HandleQuote1(q1Mess);
		}
		else if (mess is Quote3Message q3Mess)
		{
			HandleQuote3(q3Mess);
		}
		else if (mess is InstrumentDayBarMessage idbmMess)
		{
			HandleDayBar(idbmMess);
		}
	}
	private void HandleQuote1(Quote1Message q1Mess)
	{
		askVenue = q1Mess.AskVenue;
		bidVenue = q1Mess.BidVenue;
		if (IsFrozen)
		{
			return;
		}
		// An open comes from the first message with a non-NaN price on that side; a NaN bid leaves
		// bidOpen NaN, and the next message tries again.
		if (double.IsNaN(bidOpen))
		{
			bidOpen = q1Mess.Bid;
		}
		if (double.IsNaN(askOpen))
		{
			askOpen = q1Mess.Ask;
		}
		UpdateHigh(ref bidHigh, q1Mess.Bid);
		UpdateLow(ref bidLow, q1Mess.Bid);
		UpdateHigh(ref askHigh, q1Mess.Ask);
		UpdateLow(ref askLow, q1Mess.Ask);
		// Each side's tick count rises only when that side has a price; for example, bid 10 with
		// ask NaN adds one bid tick and no ask tick.
		if (!double.IsNaN(q1Mess.Ask))
		{
			askTickCount++;
		}
		if (!double.IsNaN(q1Mess.Bid))
		{
			bidTickCount++;
		}
		// Until trade data arrives, the trade open and previous close fall back to the bid side's
		// values. A later trade message cannot replace them, because HandleQuote3 fills tradeOpen
		// only while it is NaN; only a trade day bar overwrites them.
		if (double.IsNaN(tradeOpen))
		{
			tradeOpen = bidOpen;
		}
		if (double.IsNaN(tradePrevClose))
		{
			tradePrevClose = bidPrevClose;
		}
	}
	private void HandleQuote3(Quote3Message q3Mess)
	{
		// Taken before the frozen check, so open interest keeps tracking messages while frozen.
		if (q3Mess.OpenInterest.HasValue)
		{
			openInterest = q3Mess.OpenInterest.Value;
		}
		if (IsFrozen)
		{
			return;
		}
		lastVenue = q3Mess.Exchange;
		// Every trade message adds one tick, whatever its size or price.
		tradeTickCount++;
		// Volume starts at NaN rather than 0, so an instrument without trades reports no volume;
		// for example, sizes 100 then 50 go NaN → 100 → 150.
		if (double.IsNaN(tradeVolume))
		{
			tradeVolume = q3Mess.Size;
		}
		else
		{
			tradeVolume += q3Mess.Size;
		}
		// The high and low helpers skip a NaN price, so a trade without a price still counts as a
		// tick and still adds its size.
		UpdateHigh(ref tradeHigh, q3Mess.Price);
		UpdateLow(ref tradeLow, q3Mess.Price);
		if (double.IsNaN(tradeOpen))
		{
			tradeOpen = q3Mess.Price;
		}
	}
	/// <summary>
	/// Day bars replace a side's values instead of merging them with the running ones; for example,
	/// a bar High of 12 overwrites a tradeHigh of 15 already built from trades. Fields missing from
	/// the bar leave the current value in place, and the frozen flag is not consulted.
	/// </summary>
	private void HandleDayBar(InstrumentDayBarMessage idbmMess)
	{
		// Type 4 fills the trade side, 1000 the ask side, and any other type the bid side.
		if (idbmMess.InstrumentBarType == 4)
		{
			if (idbmMess.Open.HasValue)
			{
				tradeOpen = idbmMess.Open.Value;
			}
			if (idbmMess.High.HasValue)
			{
				tradeHigh = idbmMess.High.Value;
			}
			if (idbmMess.Low.HasValue)
			{
				tradeLow = idbmMess.Low.Value;
			}
			if (idbmMess.PreviousClosePrice.HasValue)
			{
				tradePrevClose = idbmMess.PreviousClosePrice.Value;
			}
			if (idbmMess.TodayClosePrice.HasValue)
			{
				tradeTodayClose = idbmMess.TodayClosePrice.Value;
			}
			else if (idbmMess.LastPrice.HasValue && !double.IsNaN(tradeOpen))
			{
				// The last price stands in for today's close only when the bar has no
				// TodayClosePrice and a trade open is known; that open may have just come from
				// this same bar.
				tradeTodayClose = idbmMess.LastPrice.Value;
			}
			if (idbmMess.Ticks.HasValue)
			{
				tradeTickCount = idbmMess.Ticks.Value;
			}
			if (idbmMess.Volume.HasValue)
			{
				tradeVolume = idbmMess.Volume.Value;
			}
			// Only non-NaN values are recorded, so a bar carrying NaN does not clear an earlier
			// last price.
			if (idbmMess.LastPrice.HasValue && !double.IsNaN(idbmMess.LastPrice.Value))
			{
				lastTradePrice = idbmMess.LastPrice.Value;
			}
			if (!string.IsNullOrEmpty(idbmMess.LastVenue))
			{
				lastVenue = idbmMess.LastVenue;
			}
		}
		else if (idbmMess.InstrumentBarType == 1000)
		{
			if (idbmMess.Open.HasValue)
			{
				askOpen = idbmMess.Open.Value;
			}
			if (idbmMess.High.HasValue)
			{
				askHigh = idbmMess.High.Value;
			}
			if (idbmMess.Low.HasValue)
			{
				askLow = idbmMess.Low.Value;
			}
			if (idbmMess.PreviousClosePrice.HasValue)
			{
				askPrevClose = idbmMess.PreviousClosePrice.Value;
			}
			if (idbmMess.TodayClosePrice.HasValue)
			{
				askTodayClose = idbmMess.TodayClosePrice.Value;
			}
			if (idbmMess.Ticks.HasValue)
			{
				askTickCount = idbmMess.Ticks.Value;
			}
			if (idbmMess.Volume.HasValue)
			{
				askVolume = idbmMess.Volume.Value;
			}
		}
		else
		{
			if (idbmMess.Open.HasValue)
			{
				bidOpen = idbmMess.Open.Value;
			}
			if (idbmMess.High.HasValue)
			{
				bidHigh = idbmMess.High.Value;
			}
			if (idbmMess.Low.HasValue)
			{
				bidLow = idbmMess.Low.Value;
			}
			if (idbmMess.PreviousClosePrice.HasValue)
			{
				bidPrevClose = idbmMess.PreviousClosePrice.Value;
			}
			if (idbmMess.TodayClosePrice.HasValue)
			{
				bidTodayClose = idbmMess.TodayClosePrice.Value;
			}
			if (idbmMess.Ticks.HasValue)
			{
				bidTickCount = idbmMess.Ticks.Value;
			}
			if (idbmMess.Volume.HasValue)
			{
				bidVolume = idbmMess.Volume.Value;
			}
		}
		// Session-wide fields come only from the bar whose type matches HistoryType, so the other
		// two bars sent alongside it cannot overwrite them.
		if (idbmMess.InstrumentBarType != instrument.HistoryType)
		{
			return;
		}
		if (idbmMess.OpenInterest.HasValue)
		{
			openInterest = idbmMess.OpenInterest.Value;
		}
		if (idbmMess.SettlementPrice.HasValue)
		{
			settlementPrice = idbmMess.SettlementPrice.Value;
		}
		if (idbmMess.PrevSettlementPrice.HasValue)
		{
			prevSettlementPrice = idbmMess.PrevSettlementPrice.Value;
		}
		// The 52-, 26- and 13-week ranges are set only when present and are never cleared back to
		// null here.
		if (idbmMess.FiftyTwoWeekHighPrice.HasValue)
		{
			FiftyTwoWeekHighPrice = new double?((double)idbmMess.FiftyTwoWeekHighPrice.Value);
		}
		if (idbmMess.FiftyTwoWeekLowPrice.HasValue)
		{
			FiftyTwoWeekLowPrice = new double?((double)idbmMess.FiftyTwoWeekLowPrice.Value);
		}
		if (idbmMess.High13Week.HasValue)
		{
			High13WeekPrice = new double?((double)idbmMess.High13Week.Value);
		}
		if (idbmMess.Low13Week.HasValue)
		{
			Low13WeekPrice = new double?((double)idbmMess.Low13Week.Value);
		}
		if (idbmMess.High26Week.HasValue)
		{
			High26WeekPrice = new double?((double)idbmMess.High26Week.Value);
		}
		if (idbmMess.Low26Week.HasValue)
		{
			Low26WeekPrice = new double?((double)idbmMess.Low26Week.Value);
		}
		if (idbmMess.ReferencePrice.HasValue)
		{
			ReferencePrice = idbmMess.ReferencePrice.Value;
		}
	}
	/// <summary>
	/// Reports the side chosen by HistoryType: 1 gives bid ticks, 1000 ask ticks, and any other
	/// type trade ticks.
	/// </summary>
	public long CurrentTickCount => TickCountOf(instrument.HistoryType);
	/// <summary>
	/// The count is rendered through the instrument's price formatter.
	/// </summary>
	public string FormatTickCount()
	{
		long price = CurrentTickCount;
		if (!double.IsNaN(price))
		{
			return instrument.formatPrice(price);
		}
		return notAvailableText;
	}
	/// <summary>
	/// Goes through the instrument's InstrumentDayInfo rather than reading this object's fields,
	/// passing the account's spread item.
	/// </summary>
	public double GetOpenPrice(Account account)
	{
		return OpenPriceOf(account, instrument);
	}
	public string GetOpenPriceText(Account account)
	{
		return FormatPriceText(GetOpenPrice(account));
	}
	public double GetHighPrice(Account account)
	{
		return HighPriceOf(account, instrument);
	}
	public string GetHighPriceText(Account account)
	{
		return FormatPriceText(GetHighPrice(account));
	}
	public double GetLowPrice(Account account)
	{
		return LowPriceOf(account, instrument);
	}
	public string GetLowPriceText(Account account)
	{
		return FormatPriceText(GetLowPrice(account));
	}
	public double GetPrevClosePrice(Account account)
	{
		return PrevClosePriceOf(account, instrument);
	}
	public string GetPrevClosePriceText(Account account)
	{
		return FormatPriceText(GetPrevClosePrice(account));
	}
	private double GetTodayClosePrice(Account account)
	{
		return TodayClosePriceOf(account, instrument);
	}
	/// <summary>
	/// Prefers the instrument's level-one last price and falls back to today's close when that is
	/// NaN.
	/// </summary>
	public double GetLastPrice(Account account)
	{
		double num = instrument.Level1.getLastPrice(account);
		if (double.IsNaN(num))
		{
			return GetTodayClosePrice(account);
		}
		return num;
	}
	public string GetLastPriceText(Account account)
	{
		return FormatPriceText(GetLastPrice(account));
	}
	public double CurrentVolume => VolumeOf(instrument.HistoryType);
	/// <summary>
	/// HandleDayBar sends every type other than 4 and 1000 to the bid side, but this returns bid
	/// only for 1 and trade for any other type.
	/// </summary>
	public double VolumeOf(int type)
	{
		if (type == 1)
		{
			return bidVolume;
		}
		if (type == 1000)
		{
			return askVolume;
		}
		return tradeVolume;
	}
	public long TickCountOf(int type)
	{
		if (type == 1)
		{
			return bidTickCount;
		}
		if (type == 1000)
		{
			return askTickCount;
		}
		return tradeTickCount;
	}
	/// <summary>
	/// A null instrument gives NaN; otherwise the account's spread item, if there is one, adjusts
	/// the bid and ask prices.
	/// </summary>
	public static double OpenPriceOf(Account acc, Trading.Orders.IInstrument instr)
	{
		if (instr == null)
		{
			return double.NaN;
		}
		return instr.InstrumentDayInfo.OpenPriceFor(FindSpreadItem(acc, instr), instr.HistoryType);
	}
	public double OpenPriceFor(SpreadItem spreadItem, int type)
	{
		return ResolvePrice(instrument, spreadItem, type, bidOpen, askOpen, tradeOpen);
	}
	/// <summary>
	/// This account overload looks up the spread item against this instance's own instrument first.
	/// </summary>
	public double HighPriceFor(Account acc, int type)
	{
		return HighPriceFor(FindSpreadItem(acc, instrument), type);
	}
	public static double HighPriceOf(Account acc, Trading.Orders.IInstrument instr)
	{
		if (instr == null)
		{
			return double.NaN;
		}
		return instr.InstrumentDayInfo.HighPriceFor(FindSpreadItem(acc, instr), instr.HistoryType);
	}
	public double HighPriceFor(SpreadItem spreadItem, int type)
	{
		return ResolvePrice(instrument, spreadItem, type, bidHigh, askHigh, tradeHigh);
	}
	public double LowPriceFor(Account acc, int type)
	{
		return LowPriceFor(FindSpreadItem(acc, instrument), type);
	}
	public static double LowPriceOf(Account acc, Trading.Orders.IInstrument instr)
	{
		if (instr == null)
		{
			return double.NaN;
		}
		return instr.InstrumentDayInfo.LowPriceFor(FindSpreadItem(acc, instr), instr.HistoryType);
	}
	public double LowPriceFor(SpreadItem spreadItem, int type)
	{
		return ResolvePrice(instrument, spreadItem, type, bidLow, askLow, tradeLow);
	}
	public double PrevClosePriceFor(SpreadItem spreadItem, int type)
	{
		return ResolvePrice(instrument, spreadItem, type, bidPrevClose, askPrevClose, tradePrevClose);
	}
	public static double PrevClosePriceOf(Account acc, Trading.Orders.IInstrument instr)
	{
		if (instr == null)
		{
			return double.NaN;
		}
		return instr.InstrumentDayInfo.PrevClosePriceFor(FindSpreadItem(acc, instr), instr.HistoryType);
	}
	/// <summary>
	/// Uses the session's selected account, so the result can change when the selected account
	/// changes.
	/// </summary>
	public static double PrevClosePriceOfCurrentAccount(Trading.Orders.IInstrument instr)
	{
		return PrevClosePriceOf(TradeHistory.TradeApplication.Instance.Session.SelectedAccount, instr);
	}
	public static double TodayClosePriceOf(Account acc, Trading.Orders.IInstrument instr)
	{
		if (instr == null)
		{
			return double.NaN;
		}
		return instr.InstrumentDayInfo.TodayClosePriceFor(FindSpreadItem(acc, instr), instr.HistoryType);
	}
	public double TodayClosePriceFor(SpreadItem spreadItem, int type)
	{
		return ResolvePrice(instrument, spreadItem, type, bidTodayClose, askTodayClose, tradeTodayClose);
	}
	/// <summary>
	/// Without a spread item the raw side is returned. With one, the item recomputes bid and ask
	/// from both raw prices, while trade prices pass through unchanged. Type 1001 averages the
	/// adjusted bid and ask, and gives NaN when either raw price is NaN.
	/// </summary>
	private static double ResolvePrice(Trading.Orders.IInstrument instr, SpreadItem spreadItem, int type, double bid, double ask, double trade)
	{
		if (spreadItem == null)
		{
			return SelectPrice(type, bid, ask, trade);
		}
		return type switch
		{
			1 => spreadItem.CalcBid(bid, ask, instr), 
			1000 => spreadItem.CalcAsk(bid, ask, instr), 
			4 => trade, 
			1001 => (!double.IsNaN(bid) && !double.IsNaN(ask)) ? (spreadItem.CalcBid(bid, ask, instr) + spreadItem.CalcAsk(bid, ask, instr)) / 2 : double.NaN, 
			_ => trade, 
		};
	}
	/// <summary>
	/// For example, type 1001 with bid 10.0 and ask 10.2 gives 10.1, and with ask NaN it gives NaN;
	/// any unknown type falls back to the trade price.
	/// </summary>
	private static double SelectPrice(int type, double bid, double ask, double trade)
	{
		return type switch
		{
			1 => bid, 
			1000 => ask, 
			4 => trade, 
			1001 => (!double.IsNaN(bid) && !double.IsNaN(ask)) ? ((bid + ask) / 2) : double.NaN, 
			_ => trade, 
		};
	}
	/// <summary>
	/// Returns null, meaning no spread adjustment, when the account is null, has no plan, or its
	/// plan is empty for this instrument's description; instr itself must be non-null.
	/// </summary>
	private static SpreadItem FindSpreadItem(Account acc, Trading.Orders.IInstrument instr)
	{
		SpreadPlan spreadPlan = acc?.SpreadPlan;
		if (spreadPlan == null)
		{
			return null;
		}
		if (!spreadPlan.IsNotEmptyPlan(instr.InstrumentDescription))
		{
			return null;
		}
		return spreadPlan.GetItem(instr.InstrumentDescription);
	}
	/// <summary>
	/// The NaN test on high is needed because any comparison with NaN is false. With high NaN and
	/// price 10, the test 10 &gt; NaN fails, yet high still becomes 10. A later 9 leaves 10 in
	/// place, and a NaN price is ignored.
	/// </summary>
	private void UpdateHigh(ref double high, double curPrice)
	{
		if (!double.IsNaN(curPrice))
		{
			double num = high;
			if (curPrice > num || double.IsNaN(high))
			{
				high = curPrice;
			}
		}
	}
	/// <summary>
	/// Zero or negative open interest shows as not available. The formatting falls back to plain
	/// ToString when the instrument is null or formats to null, and FormatVolume receives both the
	/// number and that text.
	/// </summary>
	internal string FormatOpenInterest()
	{
		if (OpenInterest <= 0)
		{
			return notAvailableText;
		}
		double value = OpenInterest;
		string text = instrument?.formatPrice(OpenInterest);
		if (text == null)
		{
			text = OpenInterest.ToString();
		}
		return Utils.FormatVolume(value, text);
	}
	/// <summary>
	/// Mirrors UpdateHigh: a NaN low is replaced by the first real price, and after that only lower
	/// prices replace it.
	/// </summary>
	private void UpdateLow(ref double low, double curPrice)
	{
		if (!double.IsNaN(curPrice))
		{
			double num = low;
			if (curPrice < num || double.IsNaN(low))
			{
				low = curPrice;
			}
		}
	}
	public string GetBidVenue()
	{
		if (string.IsNullOrEmpty(bidVenue))
		{
			return notAvailableText;
		}
		return bidVenue;
	}
	public string GetAskVenue()
	{
		if (string.IsNullOrEmpty(askVenue))
		{
			return notAvailableText;
		}
		return askVenue;
	}
	public string GetLastVenue()
	{
		if (string.IsNullOrEmpty(lastVenue))
		{
			return notAvailableText;
		}
		return lastVenue;
	}
	/// <summary>
	/// Builds one bar per side, all stamped with the same UTC time: the trade bar is type 4, ask
	/// 1000 and bid 1. NaN prices and zero tick counts are left unset, and HandleDayBar treats
	/// unset fields as absent.
	/// </summary>
	public List<InstrumentDayBarMessage> BuildDayBars()
	{
		DateTime utcNow = DateTime.UtcNow;
		string tradableId = instrument.TradableId;
		int quoteRouteId = instrument.QuoteRouteId;
		InstrumentDayBarMessage instrumentDayBarMessage = new InstrumentDayBarMessage();
		instrumentDayBarMessage.InstrumentBarType = 4;
		instrumentDayBarMessage.TradableId = tradableId;
		instrumentDayBarMessage.QuoteRouteId = quoteRouteId;
		instrumentDayBarMessage.cTime = utcNow;
		InstrumentDayBarMessage instrumentDayBarMessage2 = instrumentDayBarMessage;
		if (!double.IsNaN(tradeOpen))
		{
			instrumentDayBarMessage2.Open = tradeOpen;
		}
		if (!double.IsNaN(tradeHigh))
		{
			instrumentDayBarMessage2.High = tradeHigh;
		}
		if (!double.IsNaN(tradeLow))
		{
			instrumentDayBarMessage2.Low = tradeLow;
		}
		if (!double.IsNaN(tradePrevClose))
		{
			instrumentDayBarMessage2.PreviousClosePrice = tradePrevClose;
		}
		if (!double.IsNaN(tradeTodayClose))
		{
			instrumentDayBarMessage2.TodayClosePrice = tradeTodayClose;
		}
		if (tradeTickCount != 0L)
		{
			instrumentDayBarMessage2.Ticks = tradeTickCount;
		}
		if (!double.IsNaN(tradeVolume))
		{
			instrumentDayBarMessage2.Volume = tradeVolume;
		}
		// Last time, price and size come from the instrument's level-one data, not from this
		// object; LastPrice is written only when a day bar has supplied a last price and level one
		// also has a non-NaN one.
		instrumentDayBarMessage2.LastTime = instrument.Level1.getLastMessageTime;
		double lastPrice = instrument.Level1.getLastPrice(null);
		if (!double.IsNaN(lastTradePrice) && !double.IsNaN(lastPrice))
		{
			instrumentDayBarMessage2.LastPrice = lastPrice;
		}
		double lastSize = instrument.Level1.getLastSize(TradeHistory.TradeApplication.Instance.Session.IsEnabled);
		if (!double.IsNaN(lastSize))
		{
			instrumentDayBarMessage2.LastSize = lastSize;
		}
		if (!string.IsNullOrEmpty(lastVenue))
		{
			instrumentDayBarMessage2.LastVenue = lastVenue;
		}
		InstrumentDayBarMessage instrumentDayBarMessage3 = new InstrumentDayBarMessage();
		instrumentDayBarMessage3.InstrumentBarType = 1000;
		instrumentDayBarMessage3.TradableId = tradableId;
		instrumentDayBarMessage3.QuoteRouteId = quoteRouteId;
		instrumentDayBarMessage3.cTime = utcNow;
		InstrumentDayBarMessage instrumentDayBarMessage4 = instrumentDayBarMessage3;
		if (!double.IsNaN(askOpen))
		{
			instrumentDayBarMessage4.Open = askOpen;
		}
		if (!double.IsNaN(askHigh))
		{
			instrumentDayBarMessage4.High = askHigh;
		}
		if (!double.IsNaN(askLow))
		{
			instrumentDayBarMessage4.Low = askLow;
		}
		if (!double.IsNaN(askPrevClose))
		{
			instrumentDayBarMessage4.PreviousClosePrice = askPrevClose;
		}
		if (!double.IsNaN(askTodayClose))
		{
			instrumentDayBarMessage4.TodayClosePrice = askTodayClose;
		}
		if (askTickCount != 0L)
		{
			instrumentDayBarMessage4.Ticks = askTickCount;
		}
		if (!double.IsNaN(askVolume))
		{
			instrumentDayBarMessage4.Volume = askVolume;
		}
		InstrumentDayBarMessage instrumentDayBarMessage5 = new InstrumentDayBarMessage();
		instrumentDayBarMessage5.InstrumentBarType = 1;
		instrumentDayBarMessage5.TradableId = tradableId;
		instrumentDayBarMessage5.QuoteRouteId = quoteRouteId;
		instrumentDayBarMessage5.cTime = utcNow;
		InstrumentDayBarMessage instrumentDayBarMessage6 = instrumentDayBarMessage5;
		if (!double.IsNaN(bidOpen))
		{
			instrumentDayBarMessage6.Open = bidOpen;
		}
		if (!double.IsNaN(bidHigh))
		{
			instrumentDayBarMessage6.High = bidHigh;
		}
		if (!double.IsNaN(bidLow))
		{
			instrumentDayBarMessage6.Low = bidLow;
		}
		if (!double.IsNaN(bidPrevClose))
		{
			instrumentDayBarMessage6.PreviousClosePrice = bidPrevClose;
		}
		if (!double.IsNaN(bidTodayClose))
		{
			instrumentDayBarMessage6.TodayClosePrice = bidTodayClose;
		}
		if (bidTickCount != 0L)
		{
			instrumentDayBarMessage6.Ticks = bidTickCount;
		}
		if (!double.IsNaN(bidVolume))
		{
			instrumentDayBarMessage6.Volume = bidVolume;
		}
		// Session-wide fields go onto the bar for HistoryType: trade for 4, ask for 1000, and bid
		// for any other type, matching the side HandleDayBar updates for those types.
		InstrumentDayBarMessage instrumentDayBarMessage7 = (instrument.HistoryType == 4) ? instrumentDayBarMessage2 : ((instrument.HistoryType != 1000) ? instrumentDayBarMessage6 : instrumentDayBarMessage4);
		instrumentDayBarMessage7.OpenInterest = openInterest;
		instrumentDayBarMessage7.SettlementPrice = settlementPrice;
		instrumentDayBarMessage7.PrevSettlementPrice = prevSettlementPrice;
		instrumentDayBarMessage7.FiftyTwoWeekHighPrice = FiftyTwoWeekHighPrice;
		instrumentDayBarMessage7.FiftyTwoWeekLowPrice = FiftyTwoWeekLowPrice;
		instrumentDayBarMessage7.High13Week = High13WeekPrice;
		instrumentDayBarMessage7.Low13Week = Low13WeekPrice;
		instrumentDayBarMessage7.High26Week = High26WeekPrice;
		instrumentDayBarMessage7.Low26Week = Low26WeekPrice;
		instrumentDayBarMessage7.ReferencePrice = ReferencePrice;
		// Returned in the order ask, bid, trade.
		return new List<InstrumentDayBarMessage> { instrumentDayBarMessage4, instrumentDayBarMessage6, instrumentDayBarMessage2 };
	}
	/// <summary>
	/// Re-reads the localized text into the shared field; every instance sees the new text at its
	/// next getter call.
	/// </summary>
	public static void LoadNotAvailableText()
	{
		notAvailableText = Charting.Localization2.Translate("general.N_A");
	}
	/// <summary>
	/// A NaN price renders as the not-available text; every other price goes through the
	/// instrument's formatter.
	/// </summary>
	private string FormatPriceText(double price)
	{
		if (double.IsNaN(price))
		{
			return notAvailableText;
		}
		return instrument.formatPrice(price, true);
	}
}
