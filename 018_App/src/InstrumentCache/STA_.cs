/*
 * Builds cached Instrument objects for one InstrumentMessage on one route, and the path depends on
 * the message type. Futures give one instrument per dated series, plus a continuous one where
 * flagged. Options give call and put instruments per strike, tied to an underlier. Any other type
 * gives a single instrument, reused from the cache or newly created. Options whose underlier is
 * not yet cached are parked in a static dictionary shared by all calls and are built when a later
 * non-option load for that id and route arrives.
 */
using System;
using System.Collections.Generic;
using App.Trading.MultiInstruments;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using hv;
using InstrumentLimits;
using LorbeVik.Cache.Instruments;
using Trading.Orders;

namespace InstrumentCache
{
	/// <summary>
	/// Static, so pendingOptions outlives single calls: a parked message stays until a matching
	/// underlier load or ClearPending removes it.
	/// </summary>
	internal static class InstrumentLoader
	{
		/// <summary>
		/// Drops every parked options message for all underliers and routes, so those options are
		/// not built by any later underlier load.
		/// </summary>
		internal static void ClearPending()
		{
			pendingOptions.Clear();
		}

		/// <summary>
		/// Returns the instruments for one message and route, or an empty list when an options
		/// message had to be parked. The context value only reaches futures series; strike
		/// instruments are always built with BuildMode.Default.
		/// </summary>
		internal static List<Instrument> LoadInstruments(DataCache2 dataCache, InstrumentMessage mess, int route, System.Threading.CancellationToken cancellationToken, BuildMode context = BuildMode.Default)
		{
			List<Instrument> list = new List<Instrument>();
			// CFD_FUTURES takes the same per-series path as FUTURES.
			bool isFutures = mess.InstrType == InstrumentTypeEnum.FUTURES || mess.InstrType == InstrumentTypeEnum.CFD_FUTURES;
			bool isOptions = mess.InstrType == InstrumentTypeEnum.OPTIONS;
			if (isFutures)
			{
				List<InstrDateSettings> instrDateSettingsList = mess.InstrDateSettingsList;
				for (var i = 0; i < instrDateSettingsList.Count; i++)
				{
					var ds = instrDateSettingsList[i];
					// A series dated in 1970 or earlier is skipped entirely, continuous contract
					// included.
					if (ds.ContractMonthDate.Year > 1970)
					{
						Instrument item = CreateSeriesInstrument(dataCache, mess, ds, ds.TradableID, route, false, context);
						list.Add(item);
						if (ds.IsContinious)
						{
							item.HaveContiniousContract = true;
							// The continuous contract is a separate instrument whose tradable id
							// is the series id with a leading "-", for example "-123" for "123",
							// so both can sit in the cache side by side. It is built in the same
							// BuildMode as the series instrument.
							list.Add(CreateSeriesInstrument(dataCache, mess, ds, "-" + ds.TradableID, route, true, context));
						}
						// Cancellation is checked only after a kept series; throwing discards the
						// partly filled list.
						cancellationToken.ThrowIfCancellationRequested();
					}
				}
			}
			else if (isOptions)
			{
				// A message without ForwardBaseInstrumentID looks up and parks its options under
				// the empty string id.
				string underlierId = (!mess.ForwardBaseInstrumentID.HasValue) ? "" : mess.ForwardBaseInstrumentID.ToString();
				Instrument underlier = dataCache.Instruments.FindUnderlier(underlierId, route, "");
				if (underlier == null)
				{
					// The lock keeps creating an inner dictionary and adding the route from
					// interleaving with the cleanup below, which removes an emptied inner
					// dictionary under the same lock.
					lock (pendingOptions)
					{
						if (!pendingOptions.TryGetValue(underlierId, out var pendingRoutes))
						{
							pendingRoutes = new System.Collections.Concurrent.ConcurrentDictionary<int, InstrumentMessage>();
							pendingOptions.TryAdd(underlierId, pendingRoutes);
						}
						// Only the first parked message per underlier and route is kept; a later
						// options message for the same pair is ignored until the first is
						// released.
						if (!pendingRoutes.TryGetValue(route, out var _))
						{
							pendingRoutes.TryAdd(route, mess);
						}
					}
					return new List<Instrument>();
				}
				List<Instrument> options = CreateOptionInstruments(dataCache, mess, route, underlier, cancellationToken);
				for (var i = 0; i < options.Count; i++)
				{
					list.Add(options[i]);
				}
			}
			else
			{
				Instrument instrumentByTradableIdRouteId = dataCache.Instruments.GetInstrumentByTradableIdRouteId(mess.TradableId, route);
				// A cached instrument is returned as is, with no fields refreshed from this
				// message.
				Instrument instrument = ((instrumentByTradableIdRouteId != null) ? instrumentByTradableIdRouteId : new CachedInstrument(dataCache.Connection, dataCache, mess, mess.TradableId, route));
				list.Add(instrument);
			}
			// Runs for every non-option load, so a futures or plain underlier that arrives after
			// its options releases the options parked under its message id for this route. The
			// parked options attach to list[0], the first instrument built here; an underlier
			// message that yields no instruments leaves its options parked.
			if (!isOptions && list.Count > 0 && pendingOptions.TryGetValue(mess.Id, out var waitingRoutes) && waitingRoutes.TryGetValue(route, out var pendingMessage))
			{
				List<Instrument> options = CreateOptionInstruments(dataCache, pendingMessage, route, list[0], cancellationToken);
				for (var i = 0; i < options.Count; i++)
				{
					list.Add(options[i]);
				}
				// The released message is removed only after its options were built, so a throw
				// during building leaves it parked.
				waitingRoutes.TryRemove(route, out var _);
				lock (pendingOptions)
				{
					if (waitingRoutes.Values.Count == 0)
					{
						// Parked entries are found only when the underlier message's Id equals the
						// string form of the options' ForwardBaseInstrumentID.
						pendingOptions.TryRemove(mess.Id, out waitingRoutes);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Each series with a kept date yields up to two instruments per strike, call before put;
		/// for example 2 series of 3 strikes, all enabled, give 12. The options are registered with
		/// the underlier after all series, even when none were built.
		/// </summary>
		private static List<Instrument> CreateOptionInstruments(DataCache2 dataCache, InstrumentMessage mess, int route, Instrument underlier, System.Threading.CancellationToken cancellationToken)
		{
			List<Instrument> list = new List<Instrument>();
			for (int i = 0; i < mess.InstrDateSettingsList.Count; i++)
			{
				InstrDateSettings instrDateSettings = mess.InstrDateSettingsList[i];
				string underlierTradableId = (!string.IsNullOrEmpty(instrDateSettings.UnderlierTradableId)) ? instrDateSettings.UnderlierTradableId.ToString() : "";
				// A series-level UnderlierTradableId replaces the passed underlier with a lookup
				// by the underlier's id and that tradable id; a null result leaves
				// ForwardBaseInstrument unset.
				Instrument seriesUnderlier = ((!string.IsNullOrEmpty(underlierTradableId)) ? dataCache.Instruments.FindUnderlier(underlier.InstrumentId, route, underlierTradableId) : underlier);
				foreach (StrikePriceSettings strikePrices in instrDateSettings.StrikePricesList)
				{
					// The date check sits inside the strike loop, so a skipped series still
					// iterates its strikes and then reaches the cancellation check below.
					if (instrDateSettings.ContractMonthDate.Year > 1970)
					{
						if (strikePrices.CallEnabled)
						{
							// 0 selects the call fields in CreateStrikeInstrument.
							Instrument item = CreateStrikeInstrument(dataCache, mess, instrDateSettings, route, 0, seriesUnderlier, strikePrices);
							if (item != null)
							{
								list.Add(item);
							}
						}
						if (strikePrices.PutEnabled)
						{
							Instrument item2 = CreateStrikeInstrument(dataCache, mess, instrDateSettings, route, 1, seriesUnderlier, strikePrices);
							if (item2 != null)
							{
								list.Add(item2);
							}
						}
						cancellationToken.ThrowIfCancellationRequested();
					}
				}
				cancellationToken.ThrowIfCancellationRequested();
			}
			((InstrumentCache2)dataCache.Instruments).InstrumentLookup.AddUnderlierOptions(mess, route, underlier);
			return list;
		}

		internal static Instrument CreateSeriesInstrument(DataCache2 dataCache, InstrumentMessage mess, InstrDateSettings ds, string tradableId, int routeId, bool isContinious, BuildMode context = BuildMode.Default)
		{
			// An alias "ABC" gives "[ABC]" for the continuous contract and "ABC" for the series.
			string name = ((!isContinious) ? ds.FutureAliasName : ("[" + ds.FutureAliasName + "]"));
			Instrument result = CreateInstrument(dataCache, name, mess, ds, tradableId, routeId, false, context);
			if (isContinious)
			{
				result.IsContiniousContract = true;
			}
			return result;
		}

		internal static Instrument CreateStrikeInstrument(DataCache2 dataCache, InstrumentMessage mess, InstrDateSettings ds, int routeId, int putcall, Instrument baseInstr, StrikePriceSettings strikeSettings)
		{
			string strikeVersion = strikeSettings.StrikeVersion;
			double strikePrice = strikeSettings.StrikePrice;
			string ticker = string.Empty;
			double? lowLimit = null;
			double? highLimit = null;
			QuoteFeedState? limitMeasure = null;
			string description = string.Empty;
			Dictionary<string, string> extraFields = null;
			int? tradeSessionStatusId = null;
			string exchangeSessionName = null;
			double? minimalLot = null;
			int? maximalLot = null;
			double? maxLotInCash = null;
			string tradableId = "-1";
			string isin = string.Empty;
			bool? highLimitValidation = null;
			bool? lowLimitValidation = null;
			TradingMode? tradingMode = null;
			// Only 1 selects put fields; any other value takes the call fields.
			if (putcall == 1)
			{
				ticker = strikeSettings.PutTicker;
				lowLimit = strikeSettings.LowLimitPut;
				highLimit = strikeSettings.HighLimitPut;
				limitMeasure = strikeSettings.PriceLimitMeasurePut;
				description = strikeSettings.DescriptionPut;
				extraFields = strikeSettings.ExtFieldsPut;
				tradeSessionStatusId = strikeSettings.TradeSessionStatusIdPut;
				exchangeSessionName = strikeSettings.ExchangeSessionNamePut;
				minimalLot = strikeSettings.MinimalLotPut;
				maximalLot = strikeSettings.MaximalLotPut;
				maxLotInCash = strikeSettings.MaxLotInCashPut;
				tradableId = strikeSettings.TradableIdPut;
				isin = strikeSettings.ISINPut;
				highLimitValidation = strikeSettings.IsHighLimitFrontEndValidationEnabledPut;
				lowLimitValidation = strikeSettings.IsLowLimitFrontEndValidationEnabledPut;
				tradingMode = strikeSettings.TradingModePut;
			}
			else
			{
				ticker = strikeSettings.CallTicker;
				lowLimit = strikeSettings.LowLimitCall;
				highLimit = strikeSettings.HighLimitCall;
				limitMeasure = strikeSettings.PriceLimitMeasureCall;
				description = strikeSettings.DescriptionCall;
				extraFields = strikeSettings.ExtFieldsCall;
				tradeSessionStatusId = strikeSettings.TradeSessionStatusIdCall;
				exchangeSessionName = strikeSettings.ExchangeSessionNameCall;
				minimalLot = strikeSettings.MinimalLotCall;
				maximalLot = strikeSettings.MaximalLotCall;
				maxLotInCash = strikeSettings.MaxLotInCashCall;
				tradableId = strikeSettings.TradableIdCall;
				isin = strikeSettings.ISINCall;
				highLimitValidation = strikeSettings.IsHighLimitFrontEndValidationEnabledCall;
				lowLimitValidation = strikeSettings.IsLowLimitFrontEndValidationEnabledCall;
				tradingMode = strikeSettings.TradingModeCall;
			}
			string name = ticker;
			Instrument instrument = CreateInstrument(dataCache, name, mess, ds, tradableId, routeId, false);
			instrument.StrikeVersion = strikeVersion;
			instrument.StrikePrice = strikePrice;
			instrument.PutCall = putcall;
			// Limits are written only when supplied, so a reused instrument keeps earlier values
			// for absent ones.
			if (limitMeasure.HasValue)
			{
				instrument.Limits.PriceLimitMeasure = limitMeasure.Value;
			}
			if (lowLimit.HasValue)
			{
				instrument.Limits.LowLimit = lowLimit.Value;
			}
			if (highLimit.HasValue)
			{
				instrument.Limits.HighLimit = highLimit.Value;
			}
			if (highLimitValidation.HasValue)
			{
				instrument.Limits.IsHighLimitFrontEndValidationEnabled = highLimitValidation.Value;
			}
			if (lowLimitValidation.HasValue)
			{
				instrument.Limits.IsLowLimitFrontEndValidationEnabled = lowLimitValidation.Value;
			}
			// Later non-empty values win: the strike's own description over the series
			// Description, and that over the message Descr; SeriesDescription keeps the series or
			// message text.
			if (!string.IsNullOrEmpty(mess.Descr))
			{
				instrument.Description = (instrument.SeriesDescription = mess.Descr);
			}
			if (!string.IsNullOrEmpty(ds.Description))
			{
				instrument.Description = (instrument.SeriesDescription = ds.Description);
			}
			if (!string.IsNullOrEmpty(description))
			{
				instrument.Description = description;
			}
			// Always assigned, so a strike without extra fields clears any earlier ones to null.
			instrument.AdditionalFields = extraFields;
			if (baseInstr != null)
			{
				instrument.ForwardBaseInstrument = baseInstr;
			}
			// A missing session status becomes -1.
			instrument.TradeSessionStatusId = tradeSessionStatusId ?? (-1);
			instrument.ExchangeSessionName = exchangeSessionName;
			// The double-to-decimal cast throws OverflowException for NaN or values outside
			// decimal range.
			instrument.MinimalLot = ((!minimalLot.HasValue) ? ((decimal?)null) : new decimal?((decimal)minimalLot.GetValueOrDefault()));
			instrument.MaximalLot = maximalLot;
			instrument.MaxLotInCash = maxLotInCash;
			instrument.ISIN = isin;
			if (tradingMode.HasValue)
			{
				instrument.TradingMode = tradingMode.Value;
			}
			return instrument;
		}

		/// <summary>
		/// The message is cloned so setting Name and TradableId per series does not change the
		/// shared message. forseCreateFake forces a new instrument even when one is cached. In a
		/// non-default context an existing instrument keeps its source fields and date settings,
		/// while new instruments always get them.
		/// </summary>
		internal static Instrument CreateInstrument(DataCache2 dataCache, string name, InstrumentMessage mess, InstrDateSettings ds, string tradableId, int routeId, bool forseCreateFake = false, BuildMode context = BuildMode.Default)
		{
			InstrumentMessage message = (InstrumentMessage)mess.Clone();
			message.Name = name;
			message.TradableId = tradableId;
			Instrument instrumentByTradableIdRouteId = dataCache.Instruments.GetInstrumentByTradableIdRouteId(tradableId, routeId);
			bool exists = instrumentByTradableIdRouteId != null && !forseCreateFake;
			CachedInstrument instrument = (exists ? instrumentByTradableIdRouteId as CachedInstrument : new CachedInstrument(dataCache.Connection, dataCache, message, tradableId, routeId));
			if (context == BuildMode.Default || !exists)
			{
				instrument.SourceName = mess.Name;
				instrument.SourceDescription = mess.Descr;
				CachedInstrument.ApplyInstrDateSettings(instrument, ds, mess);
			}
			// The exchange is registered on every call, whether the instrument was reused or new.
			dataCache.RegisterExchange(mess.TradingExchange);
			return instrument;
		}

		/// <summary>
		/// Outer key is the underlier id string, inner key the route; the value is the parked
		/// options message.
		/// </summary>
		private static System.Collections.Concurrent.ConcurrentDictionary<string, System.Collections.Concurrent.ConcurrentDictionary<int, InstrumentMessage>> pendingOptions = new System.Collections.Concurrent.ConcurrentDictionary<string, System.Collections.Concurrent.ConcurrentDictionary<int, InstrumentMessage>>();
	}

	/// <summary>
	/// The non-generic Compare casts both arguments and throws InvalidCastException for anything
	/// that is not an Instrument.
	/// </summary>
	internal class InstrumentOrderComparer : System.Collections.IComparer
	{
		public int Compare(object x, object y)
		{
			return this.CompareInstrumentPair((Instrument)x, (Instrument)y);
		}

		public int CompareInstrumentPair(Instrument x, Instrument y)
		{
			return InstrumentOrderComparer.CompareInstruments(x, y);
		}

		public static int CompareInstruments(Instrument x, Instrument y)
		{
			// The source name, expiry and strike keys apply only when both are futures or options;
			// a mixed pair goes straight to DisplayName.
			if (x.isFutureOrOption() && y.isFutureOrOption())
			{
				int num = string.CompareOrdinal(x.SourceName, y.SourceName);
				if (num != 0)
				{
					return num;
				}
				num = x.ExpDate.CompareTo(y.ExpDate);
				if (num != 0)
				{
					return num;
				}
				num = x.StrikePrice.CompareTo(y.StrikePrice);
				if (num != 0)
				{
					return num;
				}
			}
			// Ordinal comparison, so case and culture do not affect the order.
			return string.CompareOrdinal(x.DisplayName, y.DisplayName);
		}
	}

	/// <summary>
	/// Same order as InstrumentOrderComparer, exposed through the generic interface.
	/// </summary>
	internal class InstrumentComparer : System.Collections.Generic.IComparer<Instrument>
	{
		public int Compare(Instrument x, Instrument y)
		{
			return InstrumentOrderComparer.CompareInstruments(x, y);
		}
	}
}
