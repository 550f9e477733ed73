/*
 * Turns one instrument message into the instruments it defines for a route. Futures and CFD
 * futures give one instrument per dated entry, plus a continuous twin where flagged. Options give
 * a call and/or put per strike, linked to a forward base instrument found in the cache. Other
 * types give a single instrument, reused from the cache or newly built. The dated and strike paths
 * both go through CreateInstrument, which reuses a cached instrument for the tradable id and route
 * or builds one from a cloned message. Cancellation is checked between items, so a cancelled build
 * throws instead of returning a partial list.
 */
using System.Collections.Generic;
using System.Threading;
using App.DataSource;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using OrderTypes;
using TradeHistory;
using Trading.PriceLimits;
using LorbeVik.Cache.Instruments;
using NumberFormatter = Trading.Orders.CachedInstrument;

namespace InstrumentBuilding
{
	internal static class InstrumentBuilder
	{
		/// <summary>
		/// The context argument reaches only the futures path; option strikes are always built with
		/// the default context.
		/// </summary>
		internal static List<IInstrument> BuildInstruments(DataCache2 dataCache, InstrumentMessage mess, int route, CancellationToken cancellationToken, ServiceState context = default(ServiceState))
		{
			List<IInstrument> list = new List<IInstrument>();
			bool flag = mess.InstrType == InstrumentTypeEnum.FUTURES || mess.InstrType == InstrumentTypeEnum.CFD_FUTURES;
			bool flag2 = mess.InstrType == InstrumentTypeEnum.OPTIONS;
			if (flag)
			{
				List<InstrDateSettings> instrDateSettingsList = mess.InstrDateSettingsList;
				for (int i = 0; i < instrDateSettingsList.Count; i++)
				{
					InstrDateSettings futDs = instrDateSettingsList[i];
					// Entries whose contract month year is 1970 or earlier are skipped entirely,
					// so they produce no dated or continuous instrument.
					if (futDs.ContractMonthDate.Year > 1970)
					{
						IInstrument futureInstr = InstrumentBuilder.CreateDateInstrument(dataCache, mess, futDs, futDs.TradableID, route, false, context);
						list.Add(futureInstr);
						if (futDs.IsContinious)
						{
							// The dated contract is flagged as having a twin, and the twin itself
							// is flagged through CreateDateInstrument's isContinious argument.
							futureInstr.HaveContiniousContract = true;
							// The continuous twin is keyed by the tradable id with a "-" prefix,
							// so it never collides in the cache with the dated contract; it is
							// built in the same context as the dated contract.
							list.Add(InstrumentBuilder.CreateDateInstrument(dataCache, mess, futDs, "-" + futDs.TradableID, route, true, context));
						}
						cancellationToken.ThrowIfCancellationRequested();
					}
				}
			}
			else if (flag2)
			{
				foreach (InstrDateSettings instrDateSettings in mess.InstrDateSettingsList)
				{
					// Looked up once per date entry from the forward base id and that entry's
					// underlier tradable id; a null result leaves the strikes without a forward
					// base.
					IInstrument forwardInstrument = dataCache.Instruments.FindInstrumentForUnderlier(mess.ForwardBaseInstrumentID.Value.ToString(), route, instrDateSettings.UnderlierTradableId);
					foreach (StrikePriceSettings strikePriceSettings in instrDateSettings.StrikePricesList)
					{
						// The year test depends only on the date entry, yet sits inside the strike
						// loop, so every strike of an early-dated entry is skipped.
						if (instrDateSettings.ContractMonthDate.Year > 1970)
						{
							if (strikePriceSettings.CallEnabled)
							{
								// Put/call code 0 selects the call fields in
								// CreateStrikeInstrument and 1 selects the put fields.
								IInstrument item = InstrumentBuilder.CreateStrikeInstrument(dataCache, mess, instrDateSettings, route, 0, forwardInstrument, strikePriceSettings);
								if (item != null)
								{
									list.Add(item);
								}
							}
							if (strikePriceSettings.PutEnabled)
							{
								IInstrument item2 = InstrumentBuilder.CreateStrikeInstrument(dataCache, mess, instrDateSettings, route, 1, forwardInstrument, strikePriceSettings);
								if (item2 != null)
								{
									list.Add(item2);
								}
							}
							cancellationToken.ThrowIfCancellationRequested();
						}
					}
					// Runs once per date entry after its strikes, including entries whose strikes
					// were all skipped by the year test.
					dataCache.Instruments.OptionLookup.ApplyInstrumentMessage(mess, route);
					cancellationToken.ThrowIfCancellationRequested();
				}
			}
			else
			{
				// Unlike CreateInstrument, a cached instrument is returned as it is, with no
				// settings reapplied and no exchange selected.
				IInstrument orCreateFake = dataCache.Instruments.GetInstrumentByTradableRoute(mess.TradableId, route);
				IInstrument item3;
				if (orCreateFake == null)
				{
					IInstrument created = new NumberFormatter(dataCache.QuoteController, dataCache, mess, mess.TradableId, route);
					item3 = created;
				}
				else
				{
					item3 = orCreateFake;
				}
				IInstrument item4 = item3;
				list.Add(item4);
			}
			return list;
		}

		/// <summary>
		/// Continuous contracts get their alias in brackets, so alias "ABC" becomes "[ABC]" while
		/// the dated contract stays "ABC". Reuse of a cached instance is never forced off here.
		/// </summary>
		internal static IInstrument CreateDateInstrument(DataCache2 dataCache, InstrumentMessage mess, InstrDateSettings ds, string tradableId, int routeId, bool isContinious, ServiceState context = default(ServiceState))
		{
			string text = isContinious ? ("[" + ds.FutureAliasName + "]") : ds.FutureAliasName;
			IInstrument instrument = InstrumentBuilder.CreateInstrument(dataCache, text, mess, ds, tradableId, routeId, false, context);
			if (isContinious)
			{
				instrument.IsContiniousContract = true;
			}
			return instrument;
		}

		/// <summary>
		/// Any putcall value other than 1 is treated as a call. Each per-side value is copied into
		/// the new instrument after CreateInstrument.
		/// </summary>
		internal static IInstrument CreateStrikeInstrument(DataCache2 dataCache, InstrumentMessage mess, InstrDateSettings ds, int routeId, int putcall, IInstrument baseInstr, StrikePriceSettings strikeSettings)
		{
			double num = strikeSettings.StrikePrice;
			string text = string.Empty;
			double lowLimitPut = 0.0;
			double highLimitPut = 0.0;
			ResultCode priceLimitMeasurePut;
			string text2 = string.Empty;
			Dictionary<string, string> extFieldsPut = null;
			int? num2;
			string exchangeSessionNamePut;
			double? num3 = null;
			int? maximalLotPut = null;
			string TradableId = "-1";
			string text3 = string.Empty;
			if (putcall == 1)
			{
				text = strikeSettings.PutTicker;
				lowLimitPut = strikeSettings.LowLimitPut;
				highLimitPut = strikeSettings.HighLimitPut;
				priceLimitMeasurePut = strikeSettings.PriceLimitMeasurePut;
				text2 = strikeSettings.DescriptionPut;
				extFieldsPut = strikeSettings.ExtFieldsPut;
				num2 = strikeSettings.TradeSessionStatusIdPut;
				exchangeSessionNamePut = strikeSettings.ExchangeSessionNamePut;
				num3 = strikeSettings.MinimalLotPut;
				maximalLotPut = strikeSettings.MaximalLotPut;
				TradableId = strikeSettings.TradableIdPut;
				text3 = strikeSettings.ISINPut;
			}
			else
			{
				text = strikeSettings.CallTicker;
				lowLimitPut = strikeSettings.LowLimitCall;
				highLimitPut = strikeSettings.HighLimitCall;
				priceLimitMeasurePut = strikeSettings.PriceLimitMeasureCall;
				text2 = strikeSettings.DescriptionCall;
				extFieldsPut = strikeSettings.ExtFieldsCall;
				num2 = strikeSettings.TradeSessionStatusIdCall;
				exchangeSessionNamePut = strikeSettings.ExchangeSessionNameCall;
				num3 = strikeSettings.MinimalLotCall;
				maximalLotPut = strikeSettings.MaximalLotCall;
				TradableId = strikeSettings.TradableIdCall;
				text3 = strikeSettings.ISINCall;
			}
			string name = text;
			// The default context makes CreateInstrument reapply source names and date settings
			// even to a cached instrument.
			IInstrument obj = InstrumentBuilder.CreateInstrument(dataCache, name, mess, ds, TradableId, routeId, false, default(ServiceState));
			obj.StrikePrice = num;
			obj.PutCall = putcall;
			obj.Limits.LowLimit = lowLimitPut;
			obj.Limits.HighLimit = highLimitPut;
			obj.Limits.LimitMeasure = priceLimitMeasurePut;
			// Descriptions layer in order. The message text is set first, then the date entry's
			// text replaces both fields, and then the strike's own text replaces Description only.
			// With all three present, SeriesDescription holds the date entry text and Description
			// holds the strike text.
			if (!string.IsNullOrEmpty(mess.Descr))
			{
				obj.Description = (obj.SeriesDescription = mess.Descr);
			}
			if (!string.IsNullOrEmpty(ds.Description))
			{
				obj.Description = (obj.SeriesDescription = ds.Description);
			}
			if (!string.IsNullOrEmpty(text2))
			{
				obj.Description = text2;
			}
			obj.AdditionalFields = extFieldsPut;
			// Without a base, any forward base already on a reused cached instrument is kept.
			if (baseInstr != null)
			{
				obj.ForwardBaseInstrument = baseInstr;
			}
			IInstrument obj2 = obj;
			// A missing session status is stored as -1.
			num2 = new int? ((num2 == null) ? (-1) : num2.GetValueOrDefault());
			obj2.TradeSessionStatusId = num2.Value;
			obj.ExchangeSessionName = exchangeSessionNamePut;
			IInstrument obj3 = obj;
			double? num4 = num3;
			// The double minimal lot is converted to decimal, and null stays null.
			obj3.MinimalLot = ((num4 != null) ? new decimal?((decimal)num4.GetValueOrDefault()) : null);
			obj.MaximalLot = maximalLotPut;
			obj.ISIN = text3;
			return obj;
		}

		/// <summary>
		/// The message is cloned so that setting this contract's name and tradable id does not
		/// alter the shared message used for the other contracts. Setting forseCreateFake builds a
		/// new instance even when one is cached for the tradable id and route.
		/// </summary>
		internal static IInstrument CreateInstrument(DataCache2 dataCache, string name, InstrumentMessage mess, InstrDateSettings ds, string tradableId, int routeId, bool forseCreateFake = false, ServiceState context = default(ServiceState))
		{
			InstrumentMessage instrumentMessage = (InstrumentMessage)mess.Clone();
			instrumentMessage.Name = name;
			instrumentMessage.TradableId = tradableId;
			IInstrument existing = dataCache.Instruments.GetInstrumentByTradableRoute(tradableId, routeId);
			bool flag = existing != null && !forseCreateFake;
			NumberFormatter instrument;
			if (flag)
			{
				instrument = (existing as NumberFormatter);
			}
			else
			{
				NumberFormatter created = new NumberFormatter(dataCache.QuoteController, dataCache, instrumentMessage, tradableId, routeId);
				instrument = created;
			}
			NumberFormatter instr = instrument;
			// Settings are reapplied when no context is given or the instance is new. So a cached
			// instrument built with a non-default context keeps its existing source name,
			// description and date settings.
			if (context == default(ServiceState) || !flag)
			{
				instr.SourceName = mess.Name;
				instr.SourceDescription = mess.Descr;
				NumberFormatter.ApplyInstrDateSettings(instr, ds, mess);
			}
			// The message's trading exchange is selected on every call, whether the instrument was
			// reused or created.
			dataCache.SelectExchange(mess.TradingExchange);
			return instr;
		}
	}
}
