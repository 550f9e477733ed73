/*
 * Turns one instrument message into the list of instrument objects it describes, reusing any
 * instrument the data cache already holds for the same tradable id and route. Futures and CFD
 * futures give one discrete contract per dated setting, plus a continuous twin when the date is
 * flagged. Options give a call and/or a put per enabled strike, linked to an underlier looked up
 * per date. Any other type gives a single instrument. Every series goes through CreateInstrument,
 * which clones and renames the message and then reuses or builds a DataInstrument. A cancelled
 * token throws between dates or strikes, so no partial list is returned.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using App.Trading.Cache;
using be;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using OrderEditing;
using PriceLimits;
using LorbeVik.Cache.Instruments;

namespace InstrumentSupport
{
    internal static class InstrumentCacheBuilder
    {
        /// <summary>
        /// Results keep the order in which they are built. The load mode reaches only the futures
        /// path; options always go through BuildOptionInstrument in UpdateCache mode, and the plain
        /// path ignores it.
        /// </summary>
        internal static List<Instrument> CreateByInstrumentMessageMultiple(
          DataCache dataCache,
          InstrumentMessage mess,
          int route,
          CancellationToken cancellationToken,
          LoadMode context = LoadMode.UpdateCache)
        {
            List<Instrument> resultInstruments = new List<Instrument>();
            // The two flags test different type values, so at most one is true and the futures
            // branch is tried first.
            bool HaveDates = mess.InstrType == InstrumentTypeEnum.FUTURES || mess.InstrType == InstrumentTypeEnum.CFD_FUTURES;
            bool HaveBases = mess.InstrType == InstrumentTypeEnum.OPTIONS;
            if (HaveDates)
            {
                List<InstrDateSettings> dates = mess.InstrDateSettingsList;
                for (int i = 0; i < dates.Count; ++i)
                {
                    InstrDateSettings date = dates[i];
                    // Dates whose contract month year is 1970 or earlier produce no instrument.
                    // For example, 1970-06-01 is skipped and 1971-01-01 is built.
                    if (date.ContractMonthDate.Year > 1970)
                    {
                        // Кэшируем DiscreteContract
                        Instrument discreteContract = BuildSeriesInstrument(
                            dataCache,
                            mess,
                            date,
                            date.TradableID,
                            route, false, context);

                        resultInstruments.Add(discreteContract);

                        // Кэшируем ContniousContract
                        if (date.IsContinious)
                        {
                            // The flag is set on the discrete contract before its twin is built.
                            // The twin's key prefixes the id with "-" (e.g. "ABC" becomes "-ABC"),
                            // so both can share a route without colliding in the cache.
                            discreteContract.HaveContiniousContract = true;
                            // The continuous contract is built in the same load mode as its
                            // discrete twin.
                            resultInstruments.Add(
                                BuildSeriesInstrument(
                                     dataCache,
                                     mess,
                                     date,
                                    "-" + date.TradableID,
                                     route, true, context));
                        }
                        // The token is checked only after dates that were built; skipped dates do
                        // not check it.
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                }
            }
            else if (HaveBases)
            {
                foreach (InstrDateSettings date in mess.InstrDateSettingsList)
                {
                    // The underlier lookup runs for every date, including dates the year check
                    // below skips, because that check sits inside the strike loop.
                    Instrument baseInstrument = dataCache.Instruments.FindUnderlier(mess.ForwardBaseInstrumentID.Value.ToString(), route, date.UnderlierTradableId);

                    foreach (StrikePriceSettings strikeSettings in date.StrikePricesList)
                    {
                        // This test gives the same answer for every strike of a date but is
                        // repeated per strike.
                        if (date.ContractMonthDate.Year > 1970)
                        {
                            if (strikeSettings.CallEnabled)
                            {
                                // A putcall of 0 selects the call fields in BuildOptionInstrument.
                                // A strike with both sides enabled yields two instruments, call
                                // first.
                                var instrSeries = BuildOptionInstrument(
                                    dataCache,
                                    mess,
                                    date,
                                    route,
                                    0,
                                    baseInstrument,
                                    strikeSettings);
                                if (instrSeries != null)
                                {
                                    resultInstruments.Add(instrSeries);
                                }
                            }
                            if (strikeSettings.PutEnabled)
                            {

                                var instrSeries = BuildOptionInstrument(
                                    dataCache,
                                    mess,
                                    date,
                                    route,
                                    1,
                                    baseInstrument,
                                    strikeSettings);

                                if (instrSeries != null)
                                {
                                    resultInstruments.Add(instrSeries);
                                }
                            }
                            cancellationToken.ThrowIfCancellationRequested();
                        }
                    }
                    ((InstrumentCache)(object)dataCache.Instruments).OptionStore.SortSeries(mess, route);
                    cancellationToken.ThrowIfCancellationRequested();
                }
            }
            else
            {
                // A new instrument here is built from the original message without cloning, and
                // CreateFake_Date is not applied to it.
                Instrument Instr = dataCache.Instruments.GetInstrumentByTradableIdRouteId(mess.TradableId, route);
                if (Instr == null)
                {
                    Instrument instrument = new DataInstrument(dataCache.Cache, dataCache, mess, mess.TradableId, route);
                    Instr = instrument;
                }
                resultInstruments.Add(Instr);
            }
            return resultInstruments;
        }

        /// <summary>
        /// Метод создания инструментов по страйкам инструментов и кэширование
        /// получаем опционные серии Future/Stock/FX
        /// </summary>
        /// <param name="mess">Основная мессага</param>
        /// <param name="ds">Дата конракта</param>
        /// <param name="routeId">Ид роуте</param>
        /// <param name="putcall">PUTCALL</param>
        /// <param name="baseInstr">Базовый инструмент(контракта базового инст.)</param>
        /// <param name="strikeSettings">Страйк мессага</param>
        internal static Instrument BuildOptionInstrument(
            DataCache dataCache,
            InstrumentMessage mess,
            InstrDateSettings ds,
            int routeId,
            int putcall,
            Instrument baseInstr,
            StrikePriceSettings strikeSettings)
        {
            double strike = (double)strikeSettings.StrikePrice;
            string tradableId = String.Empty;
            double? lowLimit = null, highLimit = null;
            PriceLimitMeasure? measure = null;
            string description = string.Empty;
            Dictionary<string, string> extFields = null;
            // These two have no initializer; both branches below assign them, so the later reads
            // compile.
            int? sessionID;
            string sessionName;
            double? minLot = null;
            int? maxLot = null;
            string tradableIdUnical = "-1";
            String isin = string.Empty;

            // Параметры любого страйка псевдо-инструмента
            bool? highLimitEnabled = null;
            bool? lowLimitEnabled = null;
            TradingMode? tradingMode = null;

            // Only 1 selects the put fields; every other value falls to the call fields. The value
            // is still stored unchanged in PutCall.
            if (putcall == 1) // Put
            {
                tradableId = strikeSettings.PutTicker;
                lowLimit = strikeSettings.LowLimitPut;
                highLimit = strikeSettings.HighLimitPut;
                measure = strikeSettings.PriceLimitMeasurePut;
                description = strikeSettings.DescriptionPut;
                extFields = strikeSettings.ExtFieldsPut;
                sessionID = strikeSettings.TradeSessionStatusIdPut;
                sessionName = strikeSettings.ExchangeSessionNamePut;
                minLot = strikeSettings.MinimalLotPut;
                maxLot = strikeSettings.MaximalLotPut;
                tradableIdUnical = strikeSettings.TradableIdPut;
                isin = strikeSettings.ISINPut;
                // Параметры любого страйка псевдо-инструмента
                highLimitEnabled = strikeSettings.IsHighLimitFrontEndValidationEnabledPut;
                lowLimitEnabled = strikeSettings.IsLowLimitFrontEndValidationEnabledPut;
                tradingMode = strikeSettings.TradingModePut;
            }
            else // Call
            {
                tradableId = strikeSettings.CallTicker;
                lowLimit = strikeSettings.LowLimitCall;
                highLimit = strikeSettings.HighLimitCall;
                measure = strikeSettings.PriceLimitMeasureCall;
                description = strikeSettings.DescriptionCall;
                extFields = strikeSettings.ExtFieldsCall;
                sessionID = strikeSettings.TradeSessionStatusIdCall;
                sessionName = strikeSettings.ExchangeSessionNameCall;
                minLot = strikeSettings.MinimalLotCall;
                maxLot = strikeSettings.MaximalLotCall;
                tradableIdUnical = strikeSettings.TradableIdCall;
                isin = strikeSettings.ISINCall;
                // Параметры любого страйка псевдо-инструмента
                highLimitEnabled = strikeSettings.IsHighLimitFrontEndValidationEnabledCall;
                lowLimitEnabled = strikeSettings.IsLowLimitFrontEndValidationEnabledCall;
                tradingMode = strikeSettings.TradingModeCall;
            }

            // Создаем Новый псевдо -инструмент страйка
            string instrumentName;
            // The ticker becomes the display name, while tradableIdUnical is the cache key. Its
            // initial "-1" is overwritten in both branches.
            instrumentName = tradableId;
            // Because UpdateCache is passed, an instrument already cached under this key has its
            // date settings reapplied on every call.
            Instrument instrSeries = CreateInstrument(dataCache, instrumentName, mess, ds, tradableIdUnical, routeId, false, LoadMode.UpdateCache);

            // Кэшируем дата-страйки
            instrSeries.StrikePrice = strike;
            instrSeries.PutCall = putcall;

            // Рыночные параметры страйка 
            if (measure != null)
            {
                instrSeries.Limits.LowHighLimitMeasure = measure.Value;
            }
            if (lowLimit != null)
            {
                instrSeries.Limits.LowLimit = lowLimit.Value;
            }
            if (highLimit != null)
            {
                instrSeries.Limits.HighLimit = highLimit.Value;
            }
            if (highLimitEnabled != null)
            {
                instrSeries.Limits.IsHighLimitFrontEndValidationEnabled = highLimitEnabled.Value;
            }
            if (lowLimitEnabled != null)
            {
                instrSeries.Limits.IsLowLimitFrontEndValidationEnabled = lowLimitEnabled.Value;
            }

            // Descriptions are layered. The message text is applied first, the date text overrides
            // both fields, and the strike text overrides only Description. With "Oil", "Oil Dec"
            // and "Oil Dec 80C", Description ends as "Oil Dec 80C" and SeriesDescription as "Oil
            // Dec".
            if (!string.IsNullOrEmpty(mess.Descr))
            {
                instrSeries.Description = instrSeries.SeriesDescription = mess.Descr;
            }

            if (!string.IsNullOrEmpty(ds.Description))
            {
                instrSeries.Description = instrSeries.SeriesDescription = ds.Description;
            }

            if (!string.IsNullOrEmpty(description))
            {
                instrSeries.Description = description;
            }

            // This is assigned even when null, which clears fields left on a reused instrument.
            instrSeries.AdditionalFields = extFields;

            // Добавляем связку Дата -- Страйк
            if (baseInstr != null)
            {
                // A null underlier leaves any existing ForwardBaseInstrument in place.
                instrSeries.ForwardBaseInstrument = baseInstr;
            }

            // A missing session status is stored as -1.
            instrSeries.TradeSessionStatusId = sessionID.GetValueOrDefault(-1);
            instrSeries.ExchangeSessionName = sessionName;

            // The nullable double becomes a nullable decimal, with null staying null. MaximalLot
            // and ISIN are overwritten unconditionally.
            instrSeries.MinimalLot = (decimal?)minLot;
            instrSeries.MaximalLot = maxLot;
            instrSeries.ISIN = isin;

            if (tradingMode != null)
                instrSeries.TradingMode = tradingMode.Value;

            return instrSeries;
        }

        /// <summary>
        /// Метод создания инструментов по date/greek и кэширование
        /// Создает и возвращает дату фьюча или страйка
        /// </summary>
        internal static Instrument BuildSeriesInstrument(
            DataCache dataCache,
            InstrumentMessage mess,
            InstrDateSettings ds,
            string tradableId,
            int routeId, bool isContinious, LoadMode context = LoadMode.UpdateCache)
        {
            // A continuous contract's name wraps the alias in brackets, e.g. "ABC" becomes
            // "[ABC]".
            string name = isContinious ? "[" + ds.FutureAliasName + "]" : ds.FutureAliasName;
            Instrument result = CreateInstrument(
                dataCache,
                name,
                mess,
                ds,
                tradableId,
                routeId, false, context);
            if (isContinious)
            {
                // The flag is only ever set here, never cleared, so a reused instrument keeps it.
                result.IsContiniousContract = true;
            }
            return result;        // Кэшируем инструмент, указывающий на информацию о gree-ках и конрактмонтах
        }

        /// <summary>
        /// Создает фэйк инструмент со всеми глубокими настройками, например все лимиты и дедлайны
        /// </summary>
        internal static Instrument CreateInstrument(
            DataCache dataCache,
            String name,
            InstrumentMessage mess,
            InstrDateSettings ds,
            string tradableId,
            int routeId,
            bool forseCreateFake = false, LoadMode context = LoadMode.UpdateCache)
        {
            // Формируем мессагу с новыми данными
            InstrumentMessage newMess = (InstrumentMessage)mess.Clone();
            // Renaming a clone keeps the caller's message unchanged, since the same message feeds
            // every series built from it.
            newMess.Name = name;
            newMess.TradableId = tradableId;
            Instrument Instr = dataCache.Instruments.GetInstrumentByTradableIdRouteId(tradableId, routeId);
            // A true forseCreateFake builds a new instrument even when one is cached; every caller
            // shown passes false.
            bool formed = Instr != null && !forseCreateFake;
            DataInstrument instrument = formed ? (object)Instr as DataInstrument : new DataInstrument(dataCache.Cache, dataCache, newMess, tradableId, routeId);
            // Date settings are applied when refreshing (UpdateCache) or when the instrument is
            // new. In other modes a reused instrument is returned as found.
            if (context == LoadMode.UpdateCache || !formed)
            {
                // Source fields come from the original message, not from the renamed clone.
                instrument.SourceName = mess.Name;
                instrument.SourceDescription = mess.Descr;
                DataInstrument.CreateFake_Date(instrument, ds, mess);
            }
            // Session info is updated for the exchange on every call, including when an instrument
            // is reused.
            dataCache.UpdateSessionsInfo(mess.TradingExchange);
            return instrument;
        }
    }
}
