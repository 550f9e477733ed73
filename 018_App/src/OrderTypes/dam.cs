/*
 * Holds three kinds of trading data. The first is instrument names with per-locale overrides. The
 * second is commission choices for order entry. The third is cross-currency rates: a cache of mid,
 * ask and bid tables fed by rate messages, plus a plan of percentage markups keyed by instrument
 * group. Rate messages go into Update, which overwrites entries in one table, and the
 * GetCrossPrice overloads read them back, returning 1.0 for a missing pair. Update and Clear raise
 * Updated after changing the tables. QuoteAdapter passes each quote to a level-1 calculator and a
 * day-state object and formats their values as text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App.Alerts;
using App.Messages;
using Charting;
using Charting3;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Core.Enums;
using Interop;
using OrderTypes;
using TradeHistory;
using CommissionItemKind = Trading.Orders.CommissionPlanKind;
using InstrumentDayInfo = Trading.Orders.InstrumentQuoteState3;
namespace OrderTypes
{
	public class InstrumentOverrides
	{
		private string defaultName;
		private string currentName;
		private string tag;
		private byte mode;
		private List<OverrideEntry> overrides = new List<OverrideEntry>();
		public string DefaultName
		{
			get
			{
				return defaultName;
			}
			set
			{
				defaultName = value;
			}
		}
		public string CurrentName
		{
			get
			{
				// Takes the OverrideValue of the first override whose AccountId equals the current
				// locale. If no entry matches, or the match has a null OverrideValue, it falls
				// back to the stored name. Overrides must not be null, because FirstOrDefault
				// throws on a null source.
				return System.Linq.Enumerable.FirstOrDefault(Overrides, (OverrideEntry la) => la.AccountId == Localization2.CurrentLocale)?.OverrideValue ?? currentName;
			}
			set
			{
				currentName = value;
			}
		}
		public string Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}
		public byte Mode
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
		public List<OverrideEntry> Overrides
		{
			get
			{
				return overrides;
			}
			set
			{
				overrides = value;
			}
		}
		public string ResolveDefaultName()
		{
			// Same lookup as CurrentName but reads DefaultValue, falling back to DefaultName when
			// no entry for the current locale exists or its DefaultValue is null.
			return System.Linq.Enumerable.FirstOrDefault(Overrides, (OverrideEntry la) => la.AccountId == Localization2.CurrentLocale)?.DefaultValue ?? DefaultName;
		}
	}
	public class OverrideEntry
	{
		private string accountId;
		private string defaultValue;
		private string overrideValue;
		public string AccountId
		{
			get
			{
				return accountId;
			}
			set
			{
				accountId = value;
			}
		}
		public string DefaultValue
		{
			get
			{
				return defaultValue;
			}
			set
			{
				defaultValue = value;
			}
		}
		public string OverrideValue
		{
			get
			{
				return overrideValue;
			}
			set
			{
				overrideValue = value;
			}
		}
	}
	public class SequencedState
	{
		public long Sequence;
		public string Source;
		// The plan's name: its description.
		public void CopyFrom(ChargingPlanMessage message)
		{
			Sequence = message.PlanId;
			Source = message.PlanDescription;
		}
	}
	public class MarkupRow
	{
		private int? tier;
		private string code;
		private double rate;
		private int rateType;
		public int? Tier
		{
			get
			{
				return tier;
			}
			set
			{
				tier = value;
			}
		}
		public string Code
		{
			get
			{
				return code;
			}
			set
			{
				code = value;
			}
		}
		public double Rate
		{
			get
			{
				return rate;
			}
			set
			{
				rate = value;
			}
		}
		public int RateType
		{
			get
			{
				return rateType;
			}
			set
			{
				rateType = value;
			}
		}
		/// <summary>
		/// Shows Rate followed by the description of RateType read as a DisplayHint value.
		/// </summary>
		public string DisplayText => $"{Rate} {EnumDescriptionHelper.GetDescription((DisplayHint)RateType)}";
		/// <summary>
		/// Only Code and Tier take part. Two rows with the same code and tier but different Rate or
		/// RateType are equal, so list or set lookups treat them as one row.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj is MarkupRow other && Code == other.Code && EqualityComparer<int?>.Default.Equals(Tier, other.Tier);
		}
		public override int GetHashCode()
		{
			// Combines only Code and Tier, matching Equals. A null Code or Tier hashes through
			// EqualityComparer without throwing.
			return (unchecked(385540192 * -1521134295) + EqualityComparer<string>.Default.GetHashCode(Code)) * -1521134295 + EqualityComparer<int?>.Default.GetHashCode(Tier);
		}
	}
	public static class CommissionOptions
	{
		public static List<Utils.ComboItem> CreateComboItems()
		{
			// Item values 0 and 1 go with the Default and Manual plan kinds, so the selected value
			// identifies the kind.
			return new List<Utils.ComboItem>
			{
				new Utils.ComboItem(GetCommissionLabel(CommissionItemKind.Default), 0),
				new Utils.ComboItem(GetCommissionLabel(CommissionItemKind.Manual), 1)
			};
		}
		public static string GetCommissionLabel(CommissionItemKind commisionItem)
		{
			return Localization2.Translate(EnumDescriptionExtensions.GetDescription(commisionItem));
		}
		public static ArrayList CreateManualCommissionArgs(int commission)
		{
			// Wraps the commission in one DynProperty under the manual-commission control key, for
			// callers that expect an ArrayList of properties.
			return new ArrayList
			{
				new DynProperty("controls.Manual.Commission", commission, 185, "property.Order Entry")
			};
		}
	}
}
namespace com.TalnoNor.Trading.cache
{
	[Serializable]
	public class CrossRatesCache
	{
		[NonSerialized]
		private DataCache2 dataCache;
		/// <summary>
		/// Three tables keyed "Base/Quote": this one is the mid table (AlertLevel.Default); the two
		/// below hold ask and bid rates.
		/// </summary>
		private Dictionary<string, double> crossRates = new Dictionary<string, double>();
		private Dictionary<string, double> crossRatesAsk = new Dictionary<string, double>();
		private Dictionary<string, double> crossRatesBid = new Dictionary<string, double>();
		/// <summary>
		/// The value a missing pair yields; the lookups return the literal 1.0, which equals it.
		/// </summary>
		private const double NO_CROSS_PRICE = 1.0;
		internal const string CROSS_DELIMITER = "/";
		[NonSerialized]
		private Action updated;
		internal DataCache2 DataCache
		{
			get
			{
				return dataCache;
			}
			set
			{
				dataCache = value;
			}
		}
		public int Count => crossRates.Count;
		public CrossRatesCache(DataCache2 dc)
		{
			dataCache = dc;
		}
		/// <summary>
		/// Chooses the table from msg.CrossType and overwrites only the pairs in the message; pairs
		/// not in it keep their old rates. A zero or NaN price is skipped, leaving any earlier
		/// rate. Updated fires once per message, even when nothing was stored.
		/// </summary>
		public void Update(CrossRatesMessage msg)
		{
			Dictionary<string, double> crossRatesStorage = GetCrossRatesStorage(msg.CrossType);
			for (int i = 0; i < msg.Rates.Length; i++)
			{
				CrossRate rate = msg.Rates[i];
				if (rate.Price != 0.0 && !double.IsNaN(rate.Price))
				{
					string key = rate.Base + "/" + rate.Quote;
					crossRatesStorage[key] = rate.Price;
				}
			}
			OnUpdate();
		}
		public double GetCrossPrice(string exp1, string exp2, AlertLevel crosstype = AlertLevel.Default)
		{
			string key = exp1 + "/" + exp2;
			double value;
			// Falls back to the mid table only when the chosen table is wholly empty. For example,
			// with the bid table empty and mid "EUR/USD" = 1.1, a Bid lookup gives 1.1. Once the
			// bid table holds any pair, a missing EUR/USD in it gives 1.0.
			if (GetNotEmptyCrossRatesStorage(crosstype).TryGetValue(key, out value))
			{
				return value;
			}
			return 1.0;
		}
		public double GetCrossPrice(string exp1, AlertLevel crosstype = AlertLevel.Default)
		{
			// Pairs the currency with the cache's base currency, so dataCache must be set or this
			// throws NullReferenceException.
			string key = exp1 + "/" + dataCache.BaseCurrency;
			double value;
			if (GetNotEmptyCrossRatesStorage(crosstype).TryGetValue(key, out value))
			{
				return value;
			}
			return 1.0;
		}
		public double GetCrossPrice(IInstrument ins, AlertLevel crosstype = AlertLevel.Default)
		{
			if (ins == null)
			{
				return 1.0;
			}
			// Uses the instrument's quote currency (Exp2) as the source currency.
			string key = ins.Exp2 + "/" + dataCache.BaseCurrency;
			double value;
			if (GetNotEmptyCrossRatesStorage(crosstype).TryGetValue(key, out value))
			{
				return value;
			}
			return 1.0;
		}
		/// <summary>The rate between two currencies for a trade of that side (a buy, 10000, at the bid table's rate, a sell at the ask table's).</summary>
		public double GetCrossPrice(string exp1, string exp2, int side)
		{
			// Any side value other than 10000 selects the ask table.
			return GetCrossPrice(exp1, exp2, side == 10000 ? AlertLevel.Bid : AlertLevel.Ask);
		}
		/// <summary>
		/// The live rate from the instrument's quote currency (Exp2) to the cache's base currency for a trade
		/// of that side, as the other side overloads read it (a buy, side 10000, at the bid table's rate, a
		/// sell at the ask table's); a null instrument gives 1.0.
		/// </summary>
		public double GetCrossPrice(IInstrument ins, int side)
		{
			if (ins == null)
			{
				return 1.0;
			}
			return GetCrossPrice(ins.Exp2, dataCache.BaseCurrency, side == 10000 ? AlertLevel.Bid : AlertLevel.Ask);
		}
		/// <summary>
		/// The rate from the instrument's quote currency (Exp2) to the asset's currency for a
		/// position of that side: a long position (side 10000) closes by selling, so it is valued at
		/// the bid table's rate, a short one at the ask table's (each falls back to the mid table
		/// while empty, and a missing pair gives 1.0 as in GetCrossPrice). A null instrument gives
		/// 1.0. The account is not needed for the rate itself.
		/// </summary>
		public double GetCrossPriceForPositionType(global::Trading.Orders.IInstrument instrument, string assetName, int side, com.TalnoNor.Trading.cache.Account account)
		{
			// An empty asset name also gives 1.0.
			if (instrument == null || string.IsNullOrEmpty(assetName))
			{
				return 1.0;
			}
			// Same currency on both sides needs no conversion.
			if (instrument.Exp2 == assetName)
			{
				return 1.0;
			}
			return GetCrossPrice(instrument.Exp2, assetName, side == 10000 ? AlertLevel.Bid : AlertLevel.Ask);
		}
		/// <summary>
		/// The rate from a currency to the cache's base currency for a position of that side, as
		/// GetCrossPriceForPositionType reads it (a long position, side 10000, at the bid table's rate, a
		/// short one at the ask table's). The instrument's cross-rate mode and key are not used: the
		/// tables hold one rate a currency pair and side.
		/// </summary>
		/// <summary>The rate between two currencies for a price source and rate mode (the bid / ask table for Bid / Ask, else the mid table; 1.0 for a missing pair); the mode, account and key change nothing here.</summary>
		public double GetCrossPrice(string exp1, string exp2, com.TalnoNor.Trading.cache.PriceSource2 source, com.TalnoNor.Trading.cache.RateMode mode, com.TalnoNor.Trading.cache.Account account, CrossRateKey key)
		{
			// Any source other than Bid or Ask reads the mid table.
			AlertLevel level = source == com.TalnoNor.Trading.cache.PriceSource2.Bid ? AlertLevel.Bid : source == com.TalnoNor.Trading.cache.PriceSource2.Ask ? AlertLevel.Ask : AlertLevel.Default;
			return GetCrossPrice(exp1, exp2, level);
		}
		/// <summary>The rate from a currency to another for a position of that side (the six-argument form the currency exposure uses; the account and mode change nothing here).</summary>
		public double GetCrossPrice(string exp1, string exp2, int side, global::Trading.Orders.CrossRateMode mode, com.TalnoNor.Trading.cache.Account account, CrossRateKey key)
		{
			return GetCrossPrice(exp1, exp2, side == 10000 ? AlertLevel.Bid : AlertLevel.Ask);
		}
		public double GetCrossPrice(string exp1, int side, global::Trading.Orders.CrossRateMode mode, CrossRateKey key)
		{
			// Converts to the base currency, so dataCache must be set.
			return GetCrossPrice(exp1, dataCache.BaseCurrency, side == 10000 ? AlertLevel.Bid : AlertLevel.Ask);
		}
		private Dictionary<string, double> GetCrossRatesStorage(AlertLevel crosstype)
		{
			// Unknown levels fall to the mid table through the default label.
			switch (crosstype)
			{
			case AlertLevel.Ask:
				return crossRatesAsk;
			case AlertLevel.Bid:
				return crossRatesBid;
			case AlertLevel.Default:
			default:
				return crossRates;
			}
		}
		private Dictionary<string, double> GetNotEmptyCrossRatesStorage(AlertLevel crosstype)
		{
			Dictionary<string, double> crossRatesStorage = GetCrossRatesStorage(crosstype);
			// The mid table is returned even when it is empty too, so lookups then miss and give
			// 1.0.
			if (crossRatesStorage == null || crossRatesStorage.Count <= 0)
			{
				return crossRates;
			}
			return crossRatesStorage;
		}
		/// <summary>
		/// Empties all three tables and raises Updated.
		/// </summary>
		public void Clear()
		{
			crossRates.Clear();
			crossRatesAsk.Clear();
			crossRatesBid.Clear();
			OnUpdate();
		}
		/// <summary>
		/// Fills missing rates through intermediate currencies, Floyd–Warshall style, in place: W
		/// is a square matrix where 0 means no rate, and R must be the same size. Each zero W[j,k]
		/// gets W[j,i]*W[i,k] when both legs are known. For example, W[0,1]=2 and W[1,2]=3 give
		/// W[0,2]=6 when i=1. Existing entries are never overwritten, so the first path in loop
		/// order wins. Diagonal zeros fill too, e.g. W[0,1]=2 and W[1,0]=0.5 give W[0,0]=1. R[j,k]
		/// is set when either leg's flag is set, so a flag spreads along any path that uses a
		/// flagged leg.
		/// </summary>
		public static void FillCrossrateGraph(double[,] W, bool[,] R)
		{
			int length = W.GetLength(0);
			for (int i = 0; i < length; i++)
			{
				for (int j = 0; j < length; j++)
				{
					for (int k = 0; k < length; k++)
					{
						if (W[j, k] == 0.0 && W[j, i] != 0.0 && W[i, k] != 0.0)
						{
							W[j, k] = W[j, i] * W[i, k];
							R[j, k] = (R[j, i] || R[i, k]);
						}
					}
				}
			}
		}
		/// <summary>
		/// The backing delegate is NonSerialized, so subscribers do not travel with a serialized
		/// copy.
		/// </summary>
		public event Action Updated
		{
			add
			{
				updated += value;
			}
			remove
			{
				updated -= value;
			}
		}
		/// <summary>
		/// Handlers run synchronously on the caller of Update or Clear, and an exception in one
		/// reaches that caller.
		/// </summary>
		protected void OnUpdate()
		{
			if (updated != null)
			{
				updated();
			}
		}
	}
	[Serializable]
	public class MarkupValue
	{
		/// <summary>
		/// Fixed at construction; the parameterless constructor sets None.
		/// </summary>
		public readonly MarkupFormula Formula;
		public Dictionary<string, double> CrossRates
		{
			get;
			private set;
		}
		public MarkupValue(Dictionary<string, double> crossRates, MarkupFormula formula)
			: this(crossRates)
		{
			Formula = formula;
		}
		public MarkupValue(Dictionary<string, double> crossRates)
			: this()
		{
			// Keeps the caller's dictionary itself, so later changes to it show through
			// CrossRates.
			CrossRates = crossRates;
		}
		public MarkupValue()
		{
			CrossRates = new Dictionary<string, double>();
			Formula = MarkupFormula.None;
		}
	}
	[Serializable]
	public class CrossratesPlan
	{
		[NonSerialized]
		private DataCache2 dataCache;
		/// <summary>
		/// Percentages from the message's top-level rates, read by the three-argument GetMarkup.
		/// </summary>
		private MarkupValue nonTradableCrossRates = new MarkupValue();
		[NonSerialized]
		private Dictionary<int, MarkupValue> markupCache = new Dictionary<int, MarkupValue>();
		public long Id
		{
			get;
			set;
		}
		public string Name
		{
			get;
			set;
		}
		public string Description
		{
			get;
			set;
		}
		public int CounterAccountID
		{
			get;
			set;
		}
		internal DataCache2 DataCache
		{
			get
			{
				return dataCache;
			}
			set
			{
				dataCache = value;
			}
		}
		public CrossratesPlan(CrossRatesPlanMessage msg, DataCache2 dc)
		{
			Id = msg.PlanId;
			// dataCache must be assigned before Update, because FillMarkups uses it for sorting
			// and for expanding types into groups.
			dataCache = dc;
			Update(msg);
		}
		/// <summary>
		/// Replaces both markup tables wholesale; Id is kept, and CounterAccountID comes from
		/// msg.Tier.
		/// </summary>
		public void Update(CrossRatesPlanMessage msg)
		{
			Name = msg.PlanName;
			Description = msg.Description;
			CounterAccountID = msg.Tier;
			FillNonTradableMarkups(msg);
			FillMarkups(msg);
		}
		/// <summary>
		/// Each nonzero price is stored under both directions with the same value. Base EUR, Quote
		/// USD, 0.5 gives "EUR/USD" and "USD/EUR" both 0.5. A later rate for the same pair
		/// overwrites an earlier one.
		/// </summary>
		private static Dictionary<string, double> ParseDatas(CrossRate[] datas)
		{
			Dictionary<string, double> dictionary = new Dictionary<string, double>();
			foreach (CrossRate rate in datas)
			{
				if (rate.Price != 0.0)
				{
					string key = rate.Base + "/" + rate.Quote;
					string key2 = rate.Quote + "/" + rate.Base;
					dictionary[key] = (dictionary[key2] = rate.Price);
				}
			}
			return dictionary;
		}
		private void FillNonTradableMarkups(CrossRatesPlanMessage msg)
		{
			Dictionary<string, double> crossRates = ParseDatas(msg.CrossRates);
			nonTradableCrossRates = new MarkupValue(crossRates);
		}
		private void FillMarkups(CrossRatesPlanMessage msg)
		{
			// Sorts the message's own list in place. Later entries overwrite earlier ones for a
			// shared group id, so this order decides which entry wins.
			msg.Plans.Sort(new MarkupComparer<CrossRatePlanEntry>(dataCache));
			Dictionary<int, MarkupValue> dictionary = new Dictionary<int, MarkupValue>();
			foreach (CrossRatePlanEntry entry in msg.Plans)
			{
				MarkupFormula formula = (MarkupFormula)entry.Formula;
				MarkupValue value = new MarkupValue(ParseDatas(entry.Markups), formula);
				// TypeId -1 is stored as the catch-all. Other type ids expand to every group id
				// the instrument type cache gives for them.
				if (entry.TypeId == -1)
				{
					dictionary[entry.TypeId] = value;
					continue;
				}
				foreach (int groupId in dataCache.InstrumentTypeCache.GetInstrumentTypeIds(entry.TypeId))
				{
					dictionary[groupId] = value;
				}
			}
			// The new map replaces the old one in a single assignment, so readers see either the
			// old map or the new one.
			markupCache = dictionary;
		}
		public double GetMarkup(string exp1, string exp2, double crossprice)
		{
			double value = 0.0;
			if (nonTradableCrossRates.CrossRates.TryGetValue(exp1 + "/" + exp2, out value))
			{
				// The stored value is a percentage of the cross price: crossprice 1.2 with 0.5
				// gives 1.2 * 0.5 / 100 = 0.006, with no sign by side.
				return crossprice * value / 100.0;
			}
			return 0.0;
		}
		public double GetMarkup(string exp1, string exp2, double crossprice, IInstrument tradeInstrument, bool forBuy, out MarkupFormula formula)
		{
			double value = 0.0;
			MarkupValue value2 = null;
			// Looks up the instrument's group and falls back to the -1 entry. A null instrument
			// leaves value2 null, giving 0.0 and None.
			if (tradeInstrument != null && !markupCache.TryGetValue(tradeInstrument.GroupId, out value2))
			{
				markupCache.TryGetValue(-1, out value2);
			}
			if (value2 != null && value2.CrossRates.TryGetValue(exp1 + "/" + exp2, out value))
			{
				// Works in decimal. 1.25 with 0.2 gives 0.0025, and a sell returns -0.0025. A NaN
				// or out-of-range double makes the decimal cast throw OverflowException.
				double num = (double)((decimal)crossprice * (decimal)value / 100m);
				formula = value2.Formula;
				if (!forBuy)
				{
					return -num;
				}
				return num;
			}
			formula = MarkupFormula.None;
			return 0.0;
		}
	}
	[Serializable]
	public class DataCacheBusinessObject : global::Trading.Orders.IDataCacheOwner, IDisposable
	{
		[NonSerialized]
		public DataCache2 FDataCache;
		public DataCache2 DataCache
		{
			get
			{
				return FDataCache;
			}
			set
			{
				FDataCache = value;
			}
		}
		/// <summary>
		/// Empty unless a derived class overrides it.
		/// </summary>
		public virtual string Id => "";
		public string ClusterNode { get; set; } = string.Empty;
		protected DataCacheBusinessObject()
		{
		}
		protected DataCacheBusinessObject(DataCache2 dataCache)
		{
			FDataCache = dataCache;
		}
		public virtual void Dispose()
		{
			// The base Dispose(bool) does nothing; derived classes release their resources by
			// overriding it.
			Dispose(true);
		}
		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
namespace OrderTypes
{
	public class QuoteAdapter : IListenerBase
	{
		/// <summary>
		/// One calculator and one day-state object per instrument, created together in the
		/// constructor.
		/// </summary>
		private readonly Level1Calculator level1Calculator;
		private readonly InstrumentDayInfo dayInfo;
		public InstrumentDayInfo QuoteState => dayInfo;
		public Level1Calculator Level1Data => level1Calculator;
		public QuoteAdapter(IInstrument instrument)
		{
			level1Calculator = new Level1Calculator(instrument);
			dayInfo = new InstrumentDayInfo(instrument);
		}
		public void NewDataSourceQuote(QuoteMessage message)
		{
			// Every quote reaches both objects, the calculator first, so their text getters
			// reflect the same message.
			level1Calculator.NewQuote(message);
			dayInfo.Update(message);
		}
		public string LastPriceText()
		{
			return level1Calculator.strLastPrice(null);
		}
		public string LastSizeText()
		{
			// Size formatting depends on whether the application session is enabled.
			return level1Calculator.strLastSize(TradeApplication.Instance.Session.IsEnabled);
		}
		public string QuoteStateText()
		{
			return dayInfo.GetLastVenue();
		}
		public string BidText()
		{
			// The recalculated price output is discarded; only the text is returned.
			double recalced;
			return level1Calculator.strBid(null, out recalced);
		}
		public string BidSizeText()
		{
			return level1Calculator.strBidSize(TradeApplication.Instance.Session.IsEnabled);
		}
		public string BidStateText()
		{
			return dayInfo.GetBidVenue();
		}
		public string AskText()
		{
			double recalced;
			return level1Calculator.strAsk(null, out recalced);
		}
		public string AskSizeText()
		{
			return level1Calculator.strAskSize(TradeApplication.Instance.Session.IsEnabled);
		}
		public string AskStateText()
		{
			return dayInfo.GetAskVenue();
		}
		public Quote1Message LastQuote1()
		{
			return level1Calculator.LastQuote1Message;
		}
		public List<InstrumentDayBarMessage> DayBars()
		{
			return dayInfo.BuildDayBars();
		}
		public bool HasDayBars()
		{
			// Day bars count as available only when the delay recorded for the DayBars
			// subscription flag is above zero.
			return dayInfo.DayStats.GetMaxDelay(SubscriptionFlags.DayBars) > 0;
		}
		public void SetDayBarUpdateMode(bool instrumentDayBarMessageUpdateMode)
		{
			// Sets the calculator's mode and the day-state freeze together so the two stay in
			// step.
			level1Calculator.InstrumentDayBarMessageUpdateMode = instrumentDayBarMessageUpdateMode;
			dayInfo.IsFrozen = instrumentDayBarMessageUpdateMode;
		}
	}
}
