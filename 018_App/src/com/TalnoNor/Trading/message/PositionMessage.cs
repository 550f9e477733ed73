/*
 * Defines serializable trading messages: a position record, a family of quotes rooted in
 * QuoteMessage, and a time-zone message. The quote types are Quote1Message (bid/ask),
 * Quote2Message (price, side and size per entry, with optional nested Thail entries) and
 * Quote3Message (price and size with an aggressor flag). Each constructor sets the Message code
 * and, for quotes, the Type. Copying runs through CopyMessageTo overrides that call the base first
 * and then add their own fields, and GetClone creates a fresh instance and copies into it.
 * Quote1Message also derives prices with an account's spread plan and converts itself into a
 * Quote3Message or into an aggregated Quote2Message holding one bid entry and one ask entry.
 */
using Charting3;
using OrderTypes;
using System;
using System.Collections.Generic;
using System.Text;
using TradeHistory;
using LorbeVik.Cache.Instruments;

namespace com.TalnoNor.Trading.message
{
	/// <summary>
	/// Holds position data as plain fields and properties; nothing here checks or derives values.
	/// Nullable members let a message leave a value unset, which differs from zero.
	/// </summary>
	[Serializable]
	public class PositionMessage : Message
	{
		public string PositionId = string.Empty;

		public string SuperPositionId = string.Empty;

		public string TradableId;

		public int RouteId;

		private string FAccount;

		private string comment;

		private int? operationType;

		private double? amount;

		private string openOrderId;

		private double? openPrice;

		private DateTime? openTime;

		private string closeOrderId;

		private DateTime? closeTime;

		/// <summary>
		/// Both order-id fields default to the string "-1" rather than null, so a fresh message
		/// never has null here, and any comparison with the default must use that same literal.
		/// </summary>
		private string stopLossOrderId = "-1";

		private double stopLossLimit;

		private string takeProfitOrderId = "-1";

		private double takeProfitLimit;

		private double? swaps;

		private double? commission;

		public long? OrderGroupId;

		public double? OpenCrossPrice;

		public double? InitMargin;

		public double? MaintMargin;

		private double realizedPL;

		public cache.ProductType? ProductType;

		public string Account
		{
			get
			{
				return FAccount;
			}
			set
			{
				FAccount = value;
			}
		}

		public int? OperationType
		{
			get
			{
				return operationType;
			}
			set
			{
				operationType = value;
			}
		}

		public double? Amount
		{
			get
			{
				return amount;
			}
			set
			{
				amount = value;
			}
		}

		public string OpenOrderId
		{
			get
			{
				return openOrderId;
			}
			set
			{
				openOrderId = value;
			}
		}

		public double? OpenPrice
		{
			get
			{
				return openPrice;
			}
			set
			{
				openPrice = value;
			}
		}

		public DateTime? OpenTime
		{
			get
			{
				return openTime;
			}
			set
			{
				openTime = value;
			}
		}

		public string CloseOrderId
		{
			get
			{
				return closeOrderId;
			}
			set
			{
				closeOrderId = value;
			}
		}

		public DateTime? CloseTime
		{
			get
			{
				return closeTime;
			}
			set
			{
				closeTime = value;
			}
		}

		public string StopLossOrderId
		{
			get
			{
				return stopLossOrderId;
			}
			set
			{
				stopLossOrderId = value;
			}
		}

		public double StopLossLimit
		{
			get
			{
				return stopLossLimit;
			}
			set
			{
				stopLossLimit = value;
			}
		}

		public string TakeProfitOrderId
		{
			get
			{
				return takeProfitOrderId;
			}
			set
			{
				takeProfitOrderId = value;
			}
		}

		public double TakeProfitLimit
		{
			get
			{
				return takeProfitLimit;
			}
			set
			{
				takeProfitLimit = value;
			}
		}

		public double? Swaps
		{
			get
			{
				return swaps;
			}
			set
			{
				swaps = value;
			}
		}

		public double? Commission
		{
			get
			{
				return commission;
			}
			set
			{
				commission = value;
			}
		}

		public string Comment
		{
			get
			{
				return comment;
			}
			set
			{
				comment = value;
			}
		}

		public double RealizedPL
		{
			get
			{
				return realizedPL;
			}
			set
			{
				realizedPL = value;
			}
		}

		public cache.Positions.OptionExerciseStatus? OptionExerciseStatus { get; set; }

		public cache.Positions.CorporateActionType? CorporateActionType { get; set; }

		public double? StartOfDayAmount { get; set; }

		public double? ModifiedAmount { get; set; }

		public PositionMessage()
			: base()
		{
			// Sets only the message code; all other members keep the defaults shown above.
			Code = 17;
		}
	}
	/// <summary>
	/// Bid and Ask start as NaN, so a fresh instance reports IsValid as false until both prices are
	/// set.
	/// </summary>
	[Serializable]
	public sealed class Quote1Message : QuoteMessage, IEquatable<Quote1Message>
	{
		public const int FORWARD = 4;

		public const int FUTURES = 5;

		public double Bid = double.NaN;

		public double Ask = double.NaN;

		public double BidSize;

		public double AskSize;

		public string BidVenue { get; set; }

		public string AskVenue { get; set; }

		public Quote1Message()
			: base()
		{
			Code = 1;
			// Type 1 is the value of QuoteMessage.QUOTE_LEVEL1.
			Type = 1;
		}

		/// <summary>
		/// Overwrites identity, prices, sizes, time and session flag in place, so an instance can
		/// be reused, but BidVenue and AskVenue keep their earlier values. instrDescr is
		/// dereferenced and must not be null.
		/// </summary>
		public void ApplyData(InstrumentDescription instrDescr, int quoteRouteId, int type, double ask, double bid, DateTime dt, double bidSize, double askSize, cache.MainTypes sessionType)
		{
			TradableId = instrDescr.TradableId;
			QuoteRouteId = quoteRouteId;
			Type = type;
			Ask = ask;
			Bid = bid;
			cTime = dt;
			BidSize = bidSize;
			AskSize = askSize;
			SessionFlag = sessionType;
		}

		public override void CopyMessageTo(Message msg)
		{
			// The base copy fills the shared quote fields first. msg must be a Quote1Message, or
			// the cast throws InvalidCastException.
			base.CopyMessageTo(msg);
			Quote1Message quote1Message = (Quote1Message)msg;
			quote1Message.Bid = Bid;
			quote1Message.Ask = Ask;
			quote1Message.BidSize = BidSize;
			quote1Message.AskSize = AskSize;
			quote1Message.BidVenue = BidVenue;
			quote1Message.AskVenue = AskVenue;
		}

		public override QuoteMessage GetClone()
		{
			Quote1Message quote1Message = new Quote1Message();
			CopyMessageTo(quote1Message);
			return quote1Message;
		}

		/// <summary>
		/// The plan is applied only when account, plan and instrument are all present and the plan
		/// is not empty for this instrument; otherwise the raw Bid is returned. CalcBid receives
		/// both Bid and Ask.
		/// </summary>
		public double BidSpread(cache.Account acc, IInstrument ins)
		{
			if (acc != null && acc.SpreadPlan != null && ins != null && acc.SpreadPlan.IsNotEmptyPlan(ins?.InstrumentDescription))
			{
				return acc.SpreadPlan.CalcBid(Bid, Ask, ins);
			}
			return Bid;
		}

		/// <summary>
		/// Same rule as the account overload, but the account is the session's SelectedAccount.
		/// With no application instance or no session, the raw Bid is returned.
		/// </summary>
		public double BidSpread(IInstrument ins)
		{
			if (TradeApplication.Instance == null || TradeApplication.Instance.Session == null)
			{
				return Bid;
			}
			cache.Account account = TradeApplication.Instance.Session.SelectedAccount;
			if (account != null && account.SpreadPlan != null && ins != null)
			{
				if (account.SpreadPlan.IsNotEmptyPlan(ins?.InstrumentDescription))
				{
					return account.SpreadPlan.CalcBid(Bid, Ask, ins);
				}
			}
			return Bid;
		}

		/// <summary>
		/// A given spread item is applied directly with its own SpreadInstrument, without the
		/// emptiness check; a null item gives the raw Bid.
		/// </summary>
		public double BidSpread(cache.SpreadItem spreadItem)
		{
			if (spreadItem != null)
			{
				return spreadItem.CalcBid(Bid, Ask, spreadItem.SpreadInstrument);
			}
			return Bid;
		}

		/// <summary>
		/// The ask overloads mirror the bid ones, using CalcAsk and falling back to the raw Ask.
		/// </summary>
		public double AskSpread(cache.Account acc, IInstrument ins)
		{
			if (acc != null && acc.SpreadPlan != null && ins != null && acc.SpreadPlan.IsNotEmptyPlan(ins?.InstrumentDescription))
			{
				return acc.SpreadPlan.CalcAsk(Bid, Ask, ins);
			}
			return Ask;
		}

		public double AskSpread(IInstrument ins)
		{
			if (TradeApplication.Instance == null || TradeApplication.Instance.Session == null)
			{
				return Ask;
			}
			cache.Account account = TradeApplication.Instance.Session.SelectedAccount;
			if (account != null && account.SpreadPlan != null && ins != null)
			{
				if (account.SpreadPlan.IsNotEmptyPlan(ins?.InstrumentDescription))
				{
					return account.SpreadPlan.CalcAsk(Bid, Ask, ins);
				}
			}
			return Ask;
		}

		public double AskSpread(cache.SpreadItem spreadItem)
		{
			if (spreadItem != null)
			{
				return spreadItem.CalcAsk(Bid, Ask, spreadItem.SpreadInstrument);
			}
			return Ask;
		}

		/// <summary>
		/// With applySpread the bid or ask with the account's spread plan (as above), without it the
		/// raw quote (a position's price without the spread beside its price with it).
		/// </summary>
		public double BidSpread(cache.Account acc, IInstrument ins, bool applySpread)
		{
			return applySpread ? BidSpread(acc, ins) : Bid;
		}

		public double AskSpread(cache.Account acc, IInstrument ins, bool applySpread)
		{
			return applySpread ? AskSpread(acc, ins) : Ask;
		}

		/// <summary>
		/// Chooses by the instrument's HistoryType. Type 1 (the value of QUOTE_LEVEL1) gives the
		/// bid, 1000 (QUOTE_ASK) gives the ask, and any other type gives ins.Level1's last price
		/// for the account. The spread plan is applied to bid and ask only when it is non-empty for
		/// the instrument, and a null instrument yields NaN.
		/// </summary>
		public double LastSpread(cache.Account acc, IInstrument ins)
		{
			if (ins == null)
			{
				return double.NaN;
			}
			// The == true comparison turns a null account or null plan into false, so those cases
			// fall through to the raw branch.
			if (acc?.SpreadPlan?.IsNotEmptyPlan(ins.InstrumentDescription) == true)
			{
				if (ins.HistoryType == 1)
				{
					return acc.SpreadPlan.CalcBid(Bid, Ask, ins);
				}
				if (ins.HistoryType == 1000)
				{
					return acc.SpreadPlan.CalcAsk(Bid, Ask, ins);
				}
				return ins.Level1.getLastPrice(acc);
			}
			if (ins.HistoryType == 1)
			{
				return Bid;
			}
			if (ins.HistoryType == 1000)
			{
				return Ask;
			}
			return ins.Level1.getLastPrice(acc);
		}

		/// <summary>
		/// Builds a Quote3Message from the bid with size 1.0. A previousPrice of -1.0 means no
		/// prior price and leaves the flag None; otherwise a rise flags Ask and a fall flags Bid.
		/// For example, previous 10.0 with Bid 10.5 gives Ask, and an equal price stays None.
		/// </summary>
		public Quote3Message GetQuote3Message(double previousPrice)
		{
			Quote3Message quote3Message = new Quote3Message();
			quote3Message.TradableId = TradableId;
			quote3Message.QuoteRouteId = QuoteRouteId;
			quote3Message.cTime = cTime;
			quote3Message.Price = Bid;
			quote3Message.Size = 1.0;
			Quote3Message.AgressorFlagType lType = Quote3Message.AgressorFlagType.None;
			if (previousPrice != -1.0)
			{
				if (quote3Message.Price > previousPrice)
				{
					lType = Quote3Message.AgressorFlagType.Ask;
				}
				else if (quote3Message.Price < previousPrice)
				{
					lType = Quote3Message.AgressorFlagType.Bid;
				}
			}
			quote3Message.LType = lType;
			return quote3Message;
		}

		public bool IsValid => !double.IsNaN(Bid) && !double.IsNaN(Ask);

		/// <summary>
		/// Compares only Bid, Ask, BidSize and AskSize, not TradableId, route, time or venues.
		/// Because != is used on doubles, a quote whose Bid or Ask is NaN never equals any quote.
		/// </summary>
		public bool Equals(Quote1Message other)
		{
			if (other == null)
			{
				return false;
			}
			if (Bid != other.Bid)
			{
				return false;
			}
			if (Ask != other.Ask)
			{
				return false;
			}
			if (BidSize != other.BidSize)
			{
				return false;
			}
			if (AskSize != other.AskSize)
			{
				return false;
			}
			return true;
		}

		public override string ToString()
		{
			return $"Quote1 TradableId: {TradableId} RouteId: {QuoteRouteId} Bid: {Bid} Ask: {Ask}";
		}
	}
	/// <summary>
	/// When Thail is set, the instance acts as a container listing nested entries, as built by
	/// CreateQuote2MessagesFromQuote1 and printed by ToString.
	/// </summary>
	[Serializable]
	public class Quote2Message : QuoteMessage
	{
		public double Size;

		public int Side;

		public double Price;

		public double? NonSpreadPrice;

		public int NumberOfOrders;

		public bool Closed;

		public string MMID;

		private string mmkey;

		public string Source;

		private Quote2Message[] FThail;

		public Level2Update Update;

		public int? MdOrderId { get; set; }

		public int? PreviousMdOrderId { get; set; }

		public Leve2QuoteType QuoteType;

		/// <summary>
		/// Computed lazily from MMID on first read and then cached, so a later change to MMID is
		/// not reflected while the cache is non-empty. CopyMessageTo does not copy the cache, so a
		/// clone recomputes it.
		/// </summary>
		public string MMkey
		{
			get
			{
				if (string.IsNullOrEmpty(mmkey))
				{
					mmkey = GetMMIDDisplay(MMID);
				}
				return mmkey;
			}
		}

		public double DayTradeVolume
		{
			get
			{
				return 0.0;
			}
			set
			{
			}
		}

		public Quote2Message[] Thail
		{
			get
			{
				return FThail;
			}
			set
			{
				FThail = value;
			}
		}

		public Quote2Message()
			: base()
		{
			Code = 102;
			// Type 2 is the value of QUOTE_LEVEL2.
			Type = 2;
		}

		public override void CopyMessageTo(Message msg)
		{
			base.CopyMessageTo(msg);
			Quote2Message quote2Message = (Quote2Message)msg;
			quote2Message.Size = Size;
			quote2Message.Side = Side;
			quote2Message.Price = Price;
			quote2Message.NonSpreadPrice = NonSpreadPrice;
			quote2Message.NumberOfOrders = NumberOfOrders;
			quote2Message.Closed = Closed;
			quote2Message.MMID = MMID;
			quote2Message.Source = Source;
			quote2Message.DayTradeVolume = DayTradeVolume;
			quote2Message.Update = Update;
			quote2Message.MdOrderId = MdOrderId;
			quote2Message.PreviousMdOrderId = PreviousMdOrderId;
			quote2Message.QuoteType = QuoteType;
			// Without Thail the copy ends here and the destination's Thail is left untouched. With
			// it, each nested entry is copied into a new Quote2Message, so the clone shares no
			// entries with the source.
			if (FThail == null)
			{
				return;
			}
			int num = FThail.Length;
			quote2Message.FThail = new Quote2Message[num];
			for (int i = 0; i < num; i++)
			{
				Quote2Message quote2Message2 = new Quote2Message();
				FThail[i].CopyMessageTo(quote2Message2);
				quote2Message.FThail[i] = quote2Message2;
			}
		}

		public override QuoteMessage GetClone()
		{
			Quote2Message quote2Message = new Quote2Message();
			CopyMessageTo(quote2Message);
			return quote2Message;
		}

		/// <summary>
		/// Entry one is the bid (Side 1, MMID "ByBid"). Entry two starts as a copy of entry one and
		/// is then switched to the ask (Side 2, "ByAsk"), so both share route, time, Type 2,
		/// FullRefresh and Source, and NaN sizes become 0. The wrapper has Side -1 and Closed true,
		/// and carries only TradableId, QuoteRouteId and the two entries.
		/// </summary>
		public static Quote2Message CreateQuote2MessagesFromQuote1(Quote1Message message)
		{
			Quote2Message obj = new Quote2Message();
			// Copy uses the non-virtual CopyQuoteMsg, so only base quote fields move across;
			// Quote1Message.CopyMessageTo would throw when casting a Quote2Message.
			QuoteMessage.Copy(message, obj);
			obj.Type = 2;
			obj.Update = Level2Update.FullRefresh;
			// Source holds the route id as text, for example route 7 gives "7".
			obj.Source = message.QuoteRouteId.ToString();
			obj.Side = 1;
			obj.Price = message.Bid;
			obj.MMID = "ByBid";
			obj.MdOrderId = 0;
			obj.Size = (double.IsNaN(message.BidSize) ? 0.0 : message.BidSize);
			Quote2Message quote2Message3 = new Quote2Message();
			obj.CopyMessageTo(quote2Message3);
			quote2Message3.Side = 2;
			quote2Message3.Price = message.Ask;
			quote2Message3.MMID = "ByAsk";
			quote2Message3.MdOrderId = 0;
			quote2Message3.Size = (double.IsNaN(message.AskSize) ? 0.0 : message.AskSize);
			Quote2Message message2 = new Quote2Message
			{
				TradableId = message.TradableId,
				QuoteRouteId = message.QuoteRouteId,
				Side = -1,
				Closed = true,
				Thail = new Quote2Message[2]
				{
					obj,
					quote2Message3
				},
				Update = Level2Update.FullRefresh
			};
			return message2;
		}

		/// <summary>
		/// Returns null when the table is null or empty, when the tradable or route has no entry,
		/// or when bit value 2 is clear. For example, an entry of 3 (3 &amp; 2 == 2) builds the
		/// aggregated message, while 1 does not.
		/// </summary>
		public static Quote2Message GetQute2MessagesFromQuote1ByDenyTable(Quote1Message message, Dictionary<string, Dictionary<int, int>> denyTable)
		{
			if (denyTable == null || denyTable.Count == 0)
			{
				return null;
			}
			if (denyTable.TryGetValue(message.TradableId, out var value) && value.TryGetValue(message.QuoteRouteId, out var value2) && (value2 & 2) == 2)
			{
				return CreateQuote2MessagesFromQuote1(message);
			}
			return null;
		}

		/// <summary>
		/// Keeps the text before the first colon, so "AB:12" gives "AB"; without a colon the whole
		/// value is returned.
		/// </summary>
		private static string GetMMIDDisplay(string sMMID)
		{
			int num = sMMID.IndexOf(':');
			if (num != -1)
			{
				return sMMID.Substring(0, num);
			}
			return sMMID;
		}

		public override string ToString()
		{
			// The message is labelled aggregated when it is a full refresh or has nested entries,
			// and nested entries are listed line by line after the main fields.
			string str = ((Update == Level2Update.FullRefresh || Thail != null) ? "Quote2Aggregated" : "Quote2");
			string str2 = "TradableId: " + TradableId + "; " + $"QuoteRouteId: {QuoteRouteId} " + $"Price: {Price}; " + $"Size: {Size}; " + $"Side: {Side}; " + $"cTime: {cTime} " + $"Closed: {Closed} " + "MMID: " + MMID + " Source: " + Source + " MdOrderId: " + (MdOrderId?.ToString() ?? string.Empty) + "; PreviousMdOrderId:" + (PreviousMdOrderId?.ToString() ?? string.Empty) + "; " + $"NumberOfOrders: {NumberOfOrders} " + $"QuoteType: {QuoteType} " + $"Update: {Update} ";
			StringBuilder stringBuilder = new StringBuilder();
			if (Update == Level2Update.FullRefresh)
			{
				stringBuilder.AppendLine("FULL CLEAR PREVIOUSE DEPTH QUOTE");
			}
			if (Thail != null)
			{
				stringBuilder.AppendLine("QUOTES:");
				Quote2Message[] thail = Thail;
				foreach (Quote2Message obj in thail)
				{
					stringBuilder.AppendLine(obj.ToString());
				}
			}
			return $"{str} - {str2} {stringBuilder}";
		}
	}
	[Serializable]
	public class Quote3Message : QuoteMessage
	{
		/// <summary>
		/// None is -1 and the following members count up from 0 (Ask 0 through RLP 4). NotSet is
		/// 255 and is LType's default, whereas GetQuote3Message writes None when it finds no
		/// direction.
		/// </summary>
		[Serializable]
		public enum AgressorFlagType
		{
			None = -1,
			Ask,
			Bid,
			CrossTrade,
			Auction,
			RLP,
			NotSet = 255
		}

		public double Price;

		public double Size;

		public AgressorFlagType LType = AgressorFlagType.NotSet;

		public string Exchange { get; set; }

		public long? OpenInterest;

		public string BuyerSource;

		public string SellerSource;

		public PackedFieldId? Brokers;

		public Quote3Message()
			: base()
		{
			Code = 103;
			// Type 4 is the value of QUOTE_TRADES.
			Type = 4;
		}

		public override void CopyMessageTo(Message msg)
		{
			// Casting before the base copy means a wrong type throws before any field is written.
			Quote3Message quote3Message = (Quote3Message)msg;
			base.CopyMessageTo(msg);
			quote3Message.Exchange = Exchange;
			quote3Message.Price = Price;
			quote3Message.Size = Size;
			quote3Message.LType = LType;
			quote3Message.OpenInterest = OpenInterest;
			quote3Message.BuyerSource = BuyerSource;
			quote3Message.SellerSource = SellerSource;
			quote3Message.Brokers = Brokers;
		}

		public override QuoteMessage GetClone()
		{
			Quote3Message quote3Message = new Quote3Message();
			CopyMessageTo(quote3Message);
			return quote3Message;
		}
	}
	/// <summary>
	/// Base of the quote messages; the derived constructors set Type to 1, 2 and 4, the values of
	/// QUOTE_LEVEL1, QUOTE_LEVEL2 and QUOTE_TRADES.
	/// </summary>
	[Serializable]
	public class QuoteMessage : Message
	{
		public const int QUOTE_TIME_ZONE = 0;

		public const int QUOTE_LEVEL1 = 1;

		public const int QUOTE_LEVEL2 = 2;

		public const int QUOTE_TRADES = 4;

		public const int QUOTE_INSTRUMENT_PRICES = 16;

		public const int QUOTE_INSTRUMENT_DAY_BAR = 32;

		public const int QUOTE_INSTRUMENT_STATISTICS = 64;

		public const int QUOTE_ASK = 1000;

		public const int QUOTE_BIDASK_AVG = 1001;

		public const int QUOTE_BIDASK_SUM = 1002;

		/// <summary>
		/// Excluded from serialization and not copied by CopyQuoteMsg, so serialized or cloned
		/// quotes lose it.
		/// </summary>
		[NonSerialized]
		public cache.SessionPeriod SessionPeriod;

		public string TradableId;

		public int QuoteRouteId;

		public int Type;

		public DateTime cTime;

		public int? QuoteUniqueID;

		/// <summary>
		/// Not copied by CopyQuoteMsg, so clones start with null here.
		/// </summary>
		public QuoteAdditionalInfo quoteAdditionalInfo;

		public cache.MainTypes? SessionFlag;

		/// <summary>
		/// Types of 1000 and above count as artificial, which covers QUOTE_ASK, QUOTE_BIDASK_AVG
		/// and QUOTE_BIDASK_SUM.
		/// </summary>
		public static bool IsArtificalType(int type)
		{
			return type >= 1000;
		}

		public override void CopyMessageTo(Message msg)
		{
			CopyQuoteMsg(msg);
		}

		/// <summary>
		/// Copies the Message base fields, then the shared quote fields including the inherited
		/// VendorName; msg must be a QuoteMessage or the cast throws.
		/// </summary>
		public void CopyQuoteMsg(Message msg)
		{
			base.CopyMessageTo(msg);
			QuoteMessage obj = (QuoteMessage)msg;
			obj.QuoteRouteId = QuoteRouteId;
			obj.Type = Type;
			obj.cTime = cTime;
			obj.TradableId = TradableId;
			obj.SessionFlag = SessionFlag;
			obj.VendorName = VendorName;
			obj.QuoteUniqueID = QuoteUniqueID;
		}

		/// <summary>
		/// Derived types override this, so the clone has the same runtime type as the source.
		/// </summary>
		public virtual QuoteMessage GetClone()
		{
			QuoteMessage quoteMessage = new QuoteMessage();
			CopyMessageTo(quoteMessage);
			return quoteMessage;
		}

		/// <summary>
		/// Goes through CopyQuoteMsg rather than the virtual CopyMessageTo, so it can copy between
		/// different quote types without a cast failing.
		/// </summary>
		public static void Copy(QuoteMessage sourceQuote, QuoteMessage destinationQuote)
		{
			sourceQuote.CopyQuoteMsg(destinationQuote);
		}
	}
	/// <summary>
	/// Plain data holder; none of the quote copy methods here copy it.
	/// </summary>
	[Serializable]
	public class QuoteAdditionalInfo
	{
		public InstrumentDescription InstrumentDescription;

		public int Day;

		public long Ticks;

		public bool NewDayQuote;

		public int AccumultedVolume;

		public double CrossPrice;

		public bool Send;
	}
	[Serializable]
	public class QuoteTimeZoneMessage : Message
	{
		public int TimeZone { get; set; }

		public QuoteTimeZoneMessage()
			: base()
		{
			// Sets only the message code; TimeZone stays 0 until assigned.
			Code = 107;
		}
	}
}
