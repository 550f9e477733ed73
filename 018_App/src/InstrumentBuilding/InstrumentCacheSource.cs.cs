/*
 * Keeps instruments built from instrument messages in two mirrored maps, one keyed by instrument
 * id then route id and one by route id then instrument id, and pushes route name and quote route
 * changes onto every instrument of a route. Around that cache sit helper types: JSON-serialized
 * instrument items, per-locale alias maps that clone themselves and add or strip a route suffix, a
 * calculator that turns high and low limits into prices by price mode, custom lists filled from
 * list messages with lookups of display name and image, and a holder of commission values. Both
 * cache maps hold the same instrument objects, so AddInstrument writes both and Clear empties
 * both.
 */
using com.TalnoNor.Trading.util;
using TradeHistory;
using OrderTypes;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Orders;
namespace InstrumentBuilding
{
	/// <summary>
	/// Holds one instrument per (instrument id, route id) pair. New instruments take the data cache
	/// and its quote controller, and the parent recomputes hide-route visibility after every
	/// message.
	/// </summary>
	public class InstrumentCache
	{
		private TradeHistory.DataCache2 _dataCache;

		private App.DataSource.InstrumentCache _parent;

		/// <summary>
		/// Outer key is the instrument id and inner key the route id; the same IInstrument object
		/// is also stored in _instrumentsByRoute under the swapped keys.
		/// </summary>
		private ConcurrentDictionary<string, ConcurrentDictionary<int, IInstrument>> _instrumentsById = new ConcurrentDictionary<string, ConcurrentDictionary<int, IInstrument>>();

		/// <summary>
		/// Mirror index with the route id first, so one route's instruments can be listed without
		/// scanning every id.
		/// </summary>
		private ConcurrentDictionary<int, ConcurrentDictionary<string, IInstrument>> _instrumentsByRoute = new ConcurrentDictionary<int, ConcurrentDictionary<string, IInstrument>>();

		public InstrumentCache(TradeHistory.DataCache2 dataCache, App.DataSource.InstrumentCache parent)
		{
			_dataCache = dataCache;
			_parent = parent;
		}

		/// <summary>
		/// Writes the instrument into both indexes and creates an inner map when an outer key is
		/// seen for the first time; an entry already stored under the same id and route is
		/// overwritten in both.
		/// </summary>
		private void AddInstrument(IInstrument instrument, string instrumentID, int routeId)
		{
			if (!_instrumentsById.TryGetValue(instrumentID, out var value))
			{
				_instrumentsById[instrumentID] = (value = new ConcurrentDictionary<int, IInstrument>());
			}
			value[routeId] = instrument;
			if (!_instrumentsByRoute.TryGetValue(routeId, out var value2))
			{
				_instrumentsByRoute[routeId] = (value2 = new ConcurrentDictionary<string, IInstrument>());
			}
			value2[instrumentID] = instrument;
		}

		/// <summary>
		/// Updates the cached instrument for this id and route in place when one exists, otherwise
		/// constructs a new one from the message and indexes it. In both cases the parent then
		/// applies hide-route visibility, and the source name is taken from the message.
		/// </summary>
		internal void ApplyInstrumentMessage(com.TalnoNor.Trading.message.InstrumentMessage mess, int routeId)
		{
			IInstrument instrument;
			string id = mess.Id;
			ConcurrentDictionary<int, IInstrument> dictionary;
			_instrumentsById.TryGetValue(id, out dictionary);
			// Cleared on the message before either branch reads it, so both UpdateByMessage and
			// the constructor see it as false; visibility is applied afterwards through the
			// parent.
			mess.AllowUpdateHideRouteMode = false;
			// dictionary is null when the id has never been seen; a known id on a new route also
			// lands in the else branch.
			if (dictionary != null && dictionary.TryGetValue(routeId, out instrument))
			{
				instrument.UpdateByMessage(mess);
				_parent.UpdateHideRouteVisibility(instrument, mess);
			}
			else
			{
				instrument = new global::Trading.Orders.CachedInstrument(_dataCache.QuoteController, _dataCache, mess, id, routeId);
				AddInstrument(instrument, id, routeId);
				_parent.UpdateHideRouteVisibility(instrument, mess);
			}
			// Done after both branches, so a name change in a message also reaches an instrument
			// that already existed.
			instrument.SourceName = mess.Name;
		}

		/// <summary>
		/// The two maps are emptied one after the other, so a reader between the calls can still
		/// find instruments in the route index.
		/// </summary>
		internal void Clear()
		{
			_instrumentsById.Clear();
			_instrumentsByRoute.Clear();
		}

		/// <summary>
		/// Returns null both for an unknown id and for an id that is known only on other routes.
		/// </summary>
		public IInstrument GetInstrument(string instrId, int routeId)
		{
			ConcurrentDictionary<int, IInstrument> value;
			IInstrument value2;
			if (_instrumentsById.TryGetValue(instrId, out value) && value.TryGetValue(routeId, out value2))
			{
				return value2;
			}
			return null;
		}

		public IInstrument GetInstrumentByDescription(InstrumentDescription instrumentDescription)
		{
			return GetInstrument(instrumentDescription.TradableId, instrumentDescription.RouteId);
		}

		/// <summary>
		/// Flattens every route's instruments for every id into a new list and drops those made
		/// invisible by hide-route mode; the result is a snapshot, not a live view.
		/// </summary>
		public List<IInstrument> GetAllVisible()
		{
			return _instrumentsById.Values.SelectMany((ConcurrentDictionary<int, IInstrument> x) => x.Values).Where((IInstrument x) => !x.InvisibleByUpdateHideRouteMode)
				.ToList();
		}

		/// <summary>
		/// Scans every visible instrument and keeps those whose ForwardBaseInstrumentID equals the
		/// underlier's InstrumentId, on any route, since routes are not compared. A null underlier
		/// gives an empty list.
		/// </summary>
		public List<IInstrument> GetForwardsOf(IInstrument underlierInstrument)
		{
			List<IInstrument> list = new List<IInstrument>();
			if (underlierInstrument != null)
			{
				foreach (IInstrument item in GetAllVisible())
				{
					if (item.ForwardBaseInstrumentID == underlierInstrument.InstrumentId)
					{
						list.Add(item);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Copies the route's instruments into a new list so callers can loop while messages change
		/// the map; an unknown route yields an empty list.
		/// </summary>
		private List<IInstrument> GetInstrumentsOfRoute(int routeId)
		{
			ConcurrentDictionary<string, IInstrument> value;
			return _instrumentsByRoute.TryGetValue(routeId, out value) ? new List<IInstrument>(value.Values) : new List<IInstrument>();
		}

		/// <summary>
		/// Sets the route name and quote route on each instrument of the route. A route without its
		/// own QuoteRouteId quotes on itself: route 7 with QuoteRouteId null gives QuoteRouteId 7.
		/// </summary>
		internal void UpdateRouteInfo(com.TalnoNor.Trading.cache.Route route)
		{
			List<IInstrument> list = GetInstrumentsOfRoute(route.RouteId);
			for (int i = 0; i < list.Count; i++)
			{
				IInstrument instrument = list[i];
				if (instrument != null)
				{
					instrument.RouteName = route.Name;
					instrument.QuoteRouteId = route.QuoteRouteId ?? route.RouteId;
				}
			}
		}

		/// <summary>
		/// Performs the same steps as UpdateRouteInfo on the same instruments.
		/// </summary>
		internal void RefreshRouteInfo(com.TalnoNor.Trading.cache.Route route)
		{
			List<IInstrument> list = GetInstrumentsOfRoute(route.RouteId);
			for (int i = 0; i < list.Count; i++)
			{
				IInstrument instrument = list[i];
				if (instrument != null)
				{
					instrument.RouteName = route.Name;
					instrument.QuoteRouteId = route.QuoteRouteId ?? route.RouteId;
				}
			}
		}
	}
}
namespace com.TalnoNor.Trading.cache.instruments
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public class InstrumentItem
	{
		/// <summary>
		/// Backing field. The setter keeps any value here, including one that fails its check.
		/// </summary>
		private InstrumentDescription _instrumentDescription;

		public string Comment { get; set; }

		public InstrumentDescription InstrumentDescription
		{
			get
			{
				return _instrumentDescription;
			}
			set
			{
				// The value is stored before it is checked. A typed description (not UNKNOWN) with
				// an empty TradableId raises an exception that is caught at once and only logged
				// with the instrument name and the current stack, so the description stays
				// assigned and callers never see the exception.
				try
				{
					_instrumentDescription = value;
					if (_instrumentDescription != null && _instrumentDescription.InstrumentType != InstrumentTypeEnum.UNKNOWN && string.IsNullOrEmpty(_instrumentDescription.TradableId))
					{
						throw new ArgumentNullException("instrumentDescription.TradableId is null or empty");
					}
				}
				catch (ArgumentNullException ex)
				{
					Utils.LogException(ex, "InstrumentItem.InstrumentDescription::" + _instrumentDescription?.InstrumentName + "\nStacktrace::" + Environment.StackTrace);
				}
			}
		}

		public InstrumentItem(InstrumentDescription instrDescr, string comment = null)
		{
			InstrumentDescription = instrDescr;
			Comment = comment;
		}

		public static string SerializeInstrumentItems(List<InstrumentItem> items)
		{
			return Core.Json.JsonHelper.Serialize(items);
		}

		/// <summary>
		/// Keeps only the deserialized items whose description is set. When none has one, including
		/// an empty list, the result is null rather than an empty list.
		/// </summary>
		public static List<InstrumentItem> DeserializeInstrumentItemsList(string str)
		{
			List<InstrumentItem> list = Core.Json.JsonHelper.Deserialize<List<InstrumentItem>>(str);
			if (!list.Any((InstrumentItem x) => x.InstrumentDescription != null))
			{
				return null;
			}
			return list.Where((InstrumentItem x) => x.InstrumentDescription != null).ToList();
		}
	}

	[Serializable]
	public class InstrumentTypeLanguageAliases
	{
		/// <summary>
		/// Maps a locale code to alias text; GetCurrentAlias looks it up with
		/// Localization2.CurrentLocale.
		/// </summary>
		public ConcurrentDictionary<string, string> LangAliases = new ConcurrentDictionary<string, string>();

		public virtual InstrumentTypeLanguageAliases GetClone()
		{
			InstrumentTypeLanguageAliases instrumentTypeLanguageAliases = new InstrumentTypeLanguageAliases();
			CopyTo(instrumentTypeLanguageAliases);
			return instrumentTypeLanguageAliases;
		}

		/// <summary>
		/// Gives the target a new dictionary and copies each entry into it, so later edits to
		/// either object's aliases do not reach the other.
		/// </summary>
		public virtual void CopyTo(InstrumentTypeLanguageAliases copy)
		{
			copy.LangAliases = new ConcurrentDictionary<string, string>();
			foreach (KeyValuePair<string, string> langAlias in LangAliases)
			{
				copy.LangAliases[langAlias.Key] = langAlias.Value;
			}
		}

		/// <summary>
		/// Returns null while Utils.IsLocked is set and when the current locale has no alias;
		/// CustomListCache.GetDisplayName then falls back to the plain list name.
		/// </summary>
		public virtual string GetCurrentAlias()
		{
			if (Utils.IsLocked)
			{
				return null;
			}
			string value;
			LangAliases.TryGetValue(Charting.Localization2.CurrentLocale, out value);
			return value;
		}
	}
}
namespace Trading.PriceLimits
{
	/// <summary>
	/// Turns the instrument's high and low limits into prices according to PriceMode. A limit is
	/// NaN until it is set, and NaN counts as missing.
	/// </summary>
	public class LimitPriceCalculator
	{
		/// <summary>
		/// A -1 marker; the limit fields themselves use NaN, not this value, to mean unset.
		/// </summary>
		public const int NotSet = -1;

		private IInstrument _instrument;

		private double _highLimit = double.NaN;

		private double _lowLimit = double.NaN;

		private ResultCode _priceMode = ResultCode.Unknown;

		public double HighLimit
		{
			get
			{
				return _highLimit;
			}
			set
			{
				_highLimit = value;
			}
		}

		public double LowLimit
		{
			get
			{
				return _lowLimit;
			}
			set
			{
				_lowLimit = value;
			}
		}

		public ResultCode PriceMode
		{
			get
			{
				return _priceMode;
			}
			set
			{
				_priceMode = value;
			}
		}

		internal LimitPriceCalculator(IInstrument instrument)
		{
			_instrument = instrument;
		}

		public bool IsHighLimitMissing()
		{
			return double.IsNaN(_highLimit);
		}

		public bool IsLowLimitMissing()
		{
			return double.IsNaN(_lowLimit);
		}

		/// <summary>
		/// Converts a limit into a price relative to prevClose. For the low bound the limit is
		/// negated, so one formula serves both directions. In the percentage modes the math runs in
		/// decimal: prevClose 50 and limit 10 give 55 for high and 45 for low. Every other mode
		/// passes prevClose and the signed limit to the instrument's CalculatePrice, and gives 0
		/// without an instrument. A NaN limit returns 0.
		/// </summary>
		private double CalculateLimitPrice(LimitBound type, double prevClose, double limit)
		{
			double num = 0.0;
			if (double.IsNaN(limit))
			{
				return num;
			}
			if (type == LimitBound.Low)
			{
				limit *= -1.0;
			}
			switch (_priceMode)
			{
			case ResultCode.Unknown:
			case ResultCode.ExtMinRelative:
			case ResultCode.PercentageFromThePreviousCloseWithoutExtended:
				num = (double)((decimal)prevClose * (decimal.One + (decimal)limit / 100m));
				break;
			case ResultCode.Points:
			case ResultCode.Money:
			case ResultCode.Value:
			case ResultCode.ExtTopRelative:
			default:
				num = ((_instrument != null) ? ((double)_instrument.CalculatePrice(prevClose, (decimal)limit, ignoreFractionalTicks: false)) : 0.0);
				break;
			}
			// Results at or below zero become 0: a low limit of 150 on prevClose 50 gives 50 × (1
			// − 1.5) = −25, which is returned as 0.
			return (num <= 0.0) ? 0.0 : num;
		}

		/// <summary>
		/// Picks the base price for the mode and returns null when no price can be formed. Points
		/// and Percentage need a positive limit and use the previous settlement price. Value treats
		/// the limit as the price itself. The Ext modes use the selected account's close prices.
		/// The previous-close mode uses the reference price and then rounds inward to a tick. Any
		/// other mode gives null.
		/// </summary>
		private double? CalculateLimit(LimitBound type, double limitPrice)
		{
			switch (_priceMode)
			{
			case ResultCode.Points:
			case ResultCode.Percentage:
			{
				if (!(limitPrice > 0.0))
				{
					return null;
				}
				return CalculateLimitPrice(type, _instrument.InstrumentDayInfo.PrevSettlementPrice, limitPrice);
			}
			case ResultCode.Value:
				return limitPrice;
			case ResultCode.ExtMinRelative:
			case ResultCode.ExtTopRelative:
			{
				// A null application, session or selected account anywhere in the chain gives a
				// null account, which is passed on as is.
				com.TalnoNor.Trading.cache.Account account = TradeHistory.TradeApplication.Instance?.Session?.SelectedAccount;
				double closePrice = _instrument.InstrumentDayInfo.GetPrevClosePrice(account);
				double settlementPrice = global::Trading.Orders.InstrumentQuoteState3.TodayClosePriceOf(account, _instrument);
				if (double.IsNaN(limitPrice) || (double.IsNaN(settlementPrice) && double.IsNaN(closePrice)))
				{
					return null;
				}
				// Today's close is preferred when known: settlement NaN and close 20 give base 20,
				// while settlement 21 and close 20 give 21.
				double num = (!double.IsNaN(settlementPrice)) ? settlementPrice : closePrice;
				return CalculateLimitPrice(type, num, limitPrice);
			}
			case ResultCode.PercentageFromThePreviousCloseWithoutExtended:
			{
				// A missing instrument counts as a NaN reference price and also yields null.
				if (double.IsNaN((_instrument != null) ? _instrument.InstrumentDayInfo.ReferencePrice : double.NaN))
				{
					return null;
				}
				decimal limRef = (decimal)CalculateLimitPrice(type, _instrument.InstrumentDayInfo.ReferencePrice, limitPrice);
				return RoundLimitToTick(type, limRef);
			}
			default:
				return null;
			}
		}

		public double? CalculateHighPrice()
		{
			return CalculateLimit(LimitBound.High, _highLimit);
		}

		public double? CalculateLowPrice()
		{
			return CalculateLimit(LimitBound.Low, _lowLimit);
		}

		/// <summary>
		/// Localized text shown instead of a price when CalculateLimit returns null.
		/// </summary>
		private string GetNoneText(TradeHistory.ClientSettings sett)
		{
			return Charting.Localization2.Translate("InstrumentDetailsPanel.None");
		}

		/// <summary>
		/// Uses the calculated price from CalculateHighPrice, not the raw limit, and shows the none
		/// text when it is null.
		/// </summary>
		public string FormatHighPrice(TradeHistory.ClientSettings sett)
		{
			double? num = CalculateHighPrice();
			return (!num.HasValue) ? GetNoneText(sett) : _instrument.formatPrice(num.Value);
		}

		public string FormatLowPrice(TradeHistory.ClientSettings sett)
		{
			double? num = CalculateLowPrice();
			return (!num.HasValue) ? GetNoneText(sett) : _instrument.formatPrice(num.Value);
		}

		/// <summary>
		/// Shows the raw limits, not calculated prices. A limit that is NaN, zero or negative
		/// prints N/A, since NaN &gt; 0 is false: low NaN and high 12.5 give "N/A - " followed by
		/// the formatted 12.5.
		/// </summary>
		public string FormatRange()
		{
			string result;
			if (_instrument != null)
			{
				object[] obj = new object[2]
				{
					(!(_lowLimit > 0.0)) ? "N/A" : _instrument.formatPrice(_lowLimit),
					(!(_highLimit > 0.0)) ? "N/A" : _instrument.formatPrice(_highLimit)
				};
				result = string.Format("{0} - {1}", obj);
			}
			else
			{
				result = "N/A";
			}
			return result;
		}

		/// <summary>
		/// Rounds to the nearest point size, then moves one step inward through CalculatePrice if
		/// rounding crossed the limit. A low result below limRef is raised by +1, and a high result
		/// above limRef is lowered by −1, so the low price never falls below limRef and the high
		/// price never exceeds it.
		/// </summary>
		private double RoundLimitToTick(LimitBound type, decimal limRef)
		{
			decimal num = _instrument.RoundPriceToNearestPointSize((double)limRef);
			if (type == LimitBound.Low)
			{
				if (limRef > num)
				{
					num = _instrument.CalculatePrice((double)num, decimal.One, ignoreFractionalTicks: false);
				}
				return (double)num;
			}
			if (type == LimitBound.High)
			{
				if (limRef < num)
				{
					num = _instrument.CalculatePrice((double)num, decimal.MinusOne, ignoreFractionalTicks: false);
				}
				return (double)num;
			}
			return (double)limRef;
		}

		/// <summary>
		/// Selects the direction: Low flips the sign of the limit in CalculateLimitPrice and the
		/// rounding step in RoundLimitToTick.
		/// </summary>
		private enum LimitBound
		{
			High = 0,
			Low = 1
		}
	}
}
namespace com.TalnoNor.Trading.cache.instruments.LanguageAliases
{
	[Serializable]
	public class InstrumentLanguageAliases : InstrumentTypeLanguageAliases
	{
		/// <summary>
		/// Maps a locale code to description text; GetCurrentDescription reads it and CopyTo copies
		/// it.
		/// </summary>
		public ConcurrentDictionary<string, string> LangDescription = new ConcurrentDictionary<string, string>();

		/// <summary>
		/// For each locale, strips the route suffix when hide-route mode is on and the alias has
		/// one, and appends the route when the mode is off and the alias lacks one; aliases already
		/// in the wanted form stay as they are. Writing entries during the foreach is allowed,
		/// because the ConcurrentDictionary enumerator does not throw on changes.
		/// </summary>
		public void UpdateHideRouteMode(bool isHideRouteMode, string route)
		{
			foreach (KeyValuePair<string, string> langAlias in LangAliases)
			{
				bool flag = global::Trading.Orders.CachedInstrument.HasRouteSuffix(langAlias.Value);
				if (flag && isHideRouteMode)
				{
					LangAliases[langAlias.Key] = global::Trading.Orders.CachedInstrument.RemoveRoute(langAlias.Value);
				}
				else if (!flag && !isHideRouteMode)
				{
					LangAliases[langAlias.Key] = global::Trading.Orders.CachedInstrument.JoinSymbolRoute(langAlias.Value, route);
				}
			}
		}

		/// <summary>
		/// Same rules as GetCurrentAlias: null while Utils.IsLocked is set or when the current
		/// locale has no description.
		/// </summary>
		public string GetCurrentDescription()
		{
			if (Utils.IsLocked)
			{
				return null;
			}
			string value;
			LangDescription.TryGetValue(Charting.Localization2.CurrentLocale, out value);
			return value;
		}

		/// <summary>
		/// Hides the base GetClone rather than overriding it. A call through an
		/// InstrumentTypeLanguageAliases reference runs the base version, which builds a base
		/// object, so CopyTo copies only LangAliases and the descriptions are lost.
		/// </summary>
		public new InstrumentLanguageAliases GetClone()
		{
			InstrumentLanguageAliases instrumentLanguageAliases = new InstrumentLanguageAliases();
			CopyTo(instrumentLanguageAliases);
			return instrumentLanguageAliases;
		}

		/// <summary>
		/// Copies descriptions only when the target is the derived type, then copies aliases
		/// through the base, so a base-type target receives aliases only.
		/// </summary>
		public override void CopyTo(InstrumentTypeLanguageAliases copy)
		{
			if (copy is InstrumentLanguageAliases instrumentLanguageAliases)
			{
				instrumentLanguageAliases.LangDescription = new ConcurrentDictionary<string, string>();
				foreach (KeyValuePair<string, string> item in LangDescription)
				{
					instrumentLanguageAliases.LangDescription[item.Key] = item.Value;
				}
			}
			base.CopyTo(copy);
		}
	}
}
namespace Trading.CustomLists
{
	/// <summary>
	/// Holds the values of one custom list message. Every property except ListType has a private
	/// setter, so its state changes only through Update.
	/// </summary>
	internal class CustomList
	{
		private int _listId;

		private string _listName;

		private string _shortName;

		private byte[] _imageBytes;

		private com.TalnoNor.Trading.cache.instruments.LanguageAliases.InstrumentLanguageAliases _languageAliases;

		private List<string> _values;

		private ProductKind _listType;

		public int ListId
		{
			get
			{
				return _listId;
			}
			private set
			{
				_listId = value;
			}
		}

		public string ListName
		{
			get
			{
				return _listName;
			}
			private set
			{
				_listName = value;
			}
		}

		public string ShortName
		{
			get
			{
				return _shortName;
			}
			private set
			{
				_shortName = value;
			}
		}

		public byte[] ImageBytes
		{
			get
			{
				return _imageBytes;
			}
			private set
			{
				_imageBytes = value;
			}
		}

		public com.TalnoNor.Trading.cache.instruments.LanguageAliases.InstrumentLanguageAliases LanguageAliases
		{
			get
			{
				return _languageAliases;
			}
			private set
			{
				_languageAliases = value;
			}
		}

		public List<string> Values
		{
			get
			{
				return _values;
			}
			private set
			{
				_values = value;
			}
		}

		public ProductKind ListType
		{
			get
			{
				return _listType;
			}
			set
			{
				_listType = value;
			}
		}

		public CustomList(App.Messages.CustomListMessage ilm)
		{
			Update(ilm);
		}

		/// <summary>
		/// Overwrites every field from the message. The image bytes, aliases object and entry list
		/// are assigned by reference, so later changes to the message's objects show through here.
		/// </summary>
		public void Update(App.Messages.CustomListMessage ilm)
		{
			ListId = ilm.ListId;
			ListName = ilm.ListName;
			ShortName = ilm.Description;
			ImageBytes = ilm.Payload;
			LanguageAliases = ilm.Aliases;
			Values = ilm.Entries;
			ListType = ilm.Kind;
		}

		/// <summary>
		/// Takes the instrument's data cache; a null instrument gives a null cache, and then
		/// listName is returned.
		/// </summary>
		private static string ResolveListName(IInstrument instrument, string listName, int? listId)
		{
			return ResolveListName(instrument?.DataCache, listName, listId);
		}

		/// <summary>
		/// Prefers the cached display name of the list id and falls back to listName when the id is
		/// null, the cache is null, the list is unknown or its name is empty. An instrument with no
		/// IndustryCustomListId thus shows its InstrumentIndustry text.
		/// </summary>
		public static string ResolveListName(TradeHistory.DataCache2 dc, string listName, int? listId)
		{
			string text = GetListName(dc, listId);
			if (!string.IsNullOrEmpty(text))
			{
				return text;
			}
			return listName;
		}

		/// <summary>
		/// Null when no id or no cache is given; otherwise the cache's display name, which is null
		/// for an unknown id.
		/// </summary>
		public static string GetListName(TradeHistory.DataCache2 dc, int? listId)
		{
			if (!listId.HasValue || dc == null)
			{
				return null;
			}
			return dc.Instruments.StoredData.GetDisplayName(listId.Value);
		}

		/// <summary>
		/// Passes the industry text and the industry list id to ResolveListName, so a known list
		/// overrides the instrument's own text.
		/// </summary>
		public static string GetIndustryName(IInstrument instrument)
		{
			return ResolveListName(instrument, instrument?.InstrumentIndustry, instrument?.IndustryCustomListId);
		}

		/// <summary>
		/// Same as GetIndustryName, using the sector text and the sector list id.
		/// </summary>
		public static string GetSectorName(IInstrument instrument)
		{
			return ResolveListName(instrument, instrument?.InstrumentSector, instrument?.SectorCustomListId);
		}

		/// <summary>
		/// A null instrument gives a null cache and therefore no image.
		/// </summary>
		public static Image GetListImage(IInstrument instrument, int? listId)
		{
			return GetListImage(instrument?.DataCache, listId);
		}

		/// <summary>The instrument's category: the name of its sector list (GetSectorName).</summary>
		public static string GetCategoryText(IInstrument instrument)
		{
			return GetSectorName(instrument);
		}

		/// <summary>The instrument's sub-category: the name of its industry list (GetIndustryName).</summary>
		public static string GetSubCategoryText(IInstrument instrument)
		{
			return GetIndustryName(instrument);
		}

		/// <summary>
		/// Returns the same result as GetSectorName and GetCategoryText.
		/// </summary>
		public static string GetSector(IInstrument instrument)
		{
			return GetSectorName(instrument);
		}

		/// <summary>
		/// Returns the same result as GetIndustryName and GetSubCategoryText.
		/// </summary>
		public static string GetIndustry(IInstrument instrument)
		{
			return GetIndustryName(instrument);
		}

		/// <summary>The list's display name, or an empty text for an unknown list.</summary>
		public static string GetNameByIdOrEmpty(TradeHistory.DataCache2 dc, int listId)
		{
			return GetListName(dc, listId) ?? string.Empty;
		}

		/// <summary>The list's id, plain name (not the localized alias) and entries, as the heatmap's tabs read them.</summary>
		public int GetId()
		{
			return ListId;
		}

		public string GetName()
		{
			return ListName;
		}

		public List<string> GetInstruments()
		{
			return Values;
		}

		/// <summary>
		/// Returns null for a missing id, a missing cache or empty image bytes; otherwise decodes
		/// the bytes into a new Bitmap that the caller owns.
		/// </summary>
		private static Image GetListImage(TradeHistory.DataCache2 dc, int? listId)
		{
			if (!listId.HasValue || dc == null)
			{
				return null;
			}
			byte[] array = dc.Instruments.StoredData.GetImageBytes(listId.Value);
			if (array == null || array.Length == 0)
			{
				return null;
			}
			// The returned Bitmap is a copy that holds its own pixels, so the stream can be
			// disposed when the using block ends.
			using (MemoryStream memoryStream = new MemoryStream())
			{
				memoryStream.Write(array, 0, array.Length);
				using (Bitmap bitmap = new Bitmap(memoryStream, useIcm: false))
				{
					return new Bitmap(bitmap);
				}
			}
		}
	}

	/// <summary>
	/// Custom lists keyed by list id, filled by ApplyCustomList and read for names and images.
	/// </summary>
	internal class CustomListCache
	{
		private readonly ConcurrentDictionary<int, CustomList> _lists = new ConcurrentDictionary<int, CustomList>();

		/// <summary>
		/// GetOrAdd returns any list that another thread added between the two calls. Update then
		/// runs even on a freshly built list, which writes the same values again.
		/// </summary>
		public void ApplyCustomList(App.Messages.CustomListMessage ilm)
		{
			if (!_lists.TryGetValue(ilm.ListId, out var value))
			{
				value = _lists.GetOrAdd(ilm.ListId, _ => new CustomList(ilm));
			}
			value.Update(ilm);
		}

		public void Clear()
		{
			_lists.Clear();
		}

		/// <summary>
		/// Returns the localized alias when one exists for the current locale and ListName
		/// otherwise; null means the id is unknown.
		/// </summary>
		public string GetDisplayName(int listId)
		{
			CustomList value;
			return _lists.TryGetValue(listId, out value) ? (value.LanguageAliases?.GetCurrentAlias() ?? value.ListName) : null;
		}

		/// <summary>
		/// Returns the stored byte array itself, or null for an unknown id.
		/// </summary>
		public byte[] GetImageBytes(int listId)
		{
			CustomList value;
			return _lists.TryGetValue(listId, out value) ? value.ImageBytes : null;
		}

		/// <summary>
		/// Returns only lists whose ListType is Industry. It iterates a copy of the values, so
		/// lists added meanwhile are not part of the result.
		/// </summary>
		public List<CustomList> GetCustomListsOfKind()
		{
			List<CustomList> list = new List<CustomList>();
			foreach (CustomList item in new List<CustomList>(_lists.Values))
			{
				if (item.ListType == ProductKind.Industry)
				{
					list.Add(item);
				}
			}
			return list;
		}
	}
}
namespace Trading.CommissionSettings
{
	/// <summary>
	/// Stores settable commission values. Multiplier and Factor start at 1.0, every other number at
	/// 0, both flags false and Adjustment null; nothing in the class applies these values.
	/// </summary>
	public class CommissionParameters
	{
		private com.TalnoNor.Trading.cache.Comissions.CommissionItem _commissionItem;

		private bool _isActive;

		private double _rate;

		private double _multiplier = 1.0;

		private double _fixedAmount;

		private double _minAmount;

		private double _maxAmount;

		private double _tax;

		private double _discount;

		private double _spread;

		private double _markup;

		private double _premium;

		private double _surcharge;

		private double _extra;

		private double _factor = 1.0;

		private bool _isInverted;

		private bool _isRounded;

		private double _offset;

		private InstrumentTypeEnum _instrumentType;

		/// <summary>
		/// Null until a caller assigns a delegate.
		/// </summary>
		private Func<double, double> _adjustment;

		public com.TalnoNor.Trading.cache.Comissions.CommissionItem CommissionItem
		{
			get
			{
				return _commissionItem;
			}
			set
			{
				_commissionItem = value;
			}
		}

		public bool IsActive
		{
			get
			{
				return _isActive;
			}
			set
			{
				_isActive = value;
			}
		}

		public double Rate
		{
			get
			{
				return _rate;
			}
			set
			{
				_rate = value;
			}
		}

		public double Multiplier
		{
			get
			{
				return _multiplier;
			}
			set
			{
				_multiplier = value;
			}
		}

		public double FixedAmount
		{
			get
			{
				return _fixedAmount;
			}
			set
			{
				_fixedAmount = value;
			}
		}

		public double MinAmount
		{
			get
			{
				return _minAmount;
			}
			set
			{
				_minAmount = value;
			}
		}

		public double MaxAmount
		{
			get
			{
				return _maxAmount;
			}
			set
			{
				_maxAmount = value;
			}
		}

		public double Tax
		{
			get
			{
				return _tax;
			}
			set
			{
				_tax = value;
			}
		}

		public double Discount
		{
			get
			{
				return _discount;
			}
			set
			{
				_discount = value;
			}
		}

		public double Spread
		{
			get
			{
				return _spread;
			}
			set
			{
				_spread = value;
			}
		}

		public double Markup
		{
			get
			{
				return _markup;
			}
			set
			{
				_markup = value;
			}
		}

		public double Premium
		{
			get
			{
				return _premium;
			}
			set
			{
				_premium = value;
			}
		}

		public double Surcharge
		{
			get
			{
				return _surcharge;
			}
			set
			{
				_surcharge = value;
			}
		}

		public double Extra
		{
			get
			{
				return _extra;
			}
			set
			{
				_extra = value;
			}
		}

		public double Factor
		{
			get
			{
				return _factor;
			}
			set
			{
				_factor = value;
			}
		}

		public bool IsInverted
		{
			get
			{
				return _isInverted;
			}
			set
			{
				_isInverted = value;
			}
		}

		public bool IsRounded
		{
			get
			{
				return _isRounded;
			}
			set
			{
				_isRounded = value;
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

		public InstrumentTypeEnum InstrumentType
		{
			get
			{
				return _instrumentType;
			}
			set
			{
				_instrumentType = value;
			}
		}

		public Func<double, double> Adjustment
		{
			get
			{
				return _adjustment;
			}
			set
			{
				_adjustment = value;
			}
		}
	}
}
