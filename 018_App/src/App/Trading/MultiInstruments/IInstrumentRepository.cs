/*
 * Declares a quote-source contract, an instrument-repository contract and the state enum a quote
 * source reports. An IQuoteSource is disposable, is subscribed and unsubscribed explicitly, and
 * raises an argument-less OnNewQuote event. IInstrumentRepository extends the charting instrument
 * provider with lookups by tradable id, instrument id, route id, display name or asset name. It
 * also adds option queries filtered by InstrumentCache.OptionFilter and calls that update
 * instruments.
 */
using System;
using System.Collections.Generic;
using hr;
using Trading.Orders;

namespace App.Trading.MultiInstruments
{
    public interface IQuoteSource : IDisposable
    {
        bool IsAllowDataSource { get; }
        DataTelroNexte DataSourceAllowedState { get; }
        bool IsDelayedDataSource { get; }
        void Subscribe();
        void Unsubscribe();
        DataSourceInfo GetInfo();
        /// <summary>
        /// OnNewQuote passes no arguments, so a handler must read what it needs from the source
        /// itself, for example through Instrument or GetInfo.
        /// </summary>
        event Action OnNewQuote;
        /// <summary>
        /// The global:: prefix is needed because, inside namespace App.Trading.MultiInstruments, a
        /// bare Trading binds to App.Trading first and would resolve to App.Trading.Orders instead
        /// of the top-level Trading.Orders.
        /// </summary>
        global::Trading.Orders.IInstrument Instrument { get; }
        bool ApplyInstrument(global::Trading.Orders.IInstrument inst, bool collapsed);
        string CustomText { get; }
    }

    public interface IInstrumentRepository : global::Charting.IInstrumentProvider
    {
        global::Trading.Orders.IInstrument GetInstrumentByTradableIdRouteId(string tradableID, int routeID);
        List<global::Trading.Orders.IInstrument> GetSourcesInstrumentsByTradableIdRouteId(string tradableID, int routeID);
        LorbeVik.Cache.Instruments.InstrumentDescription GetCorrectInstrumentNameForContiniouseContract(global::Trading.Orders.IInstrument underlier);
        List<global::Trading.Orders.IInstrument> GetInstrumentListByType();
        global::Trading.Orders.IInstrument FindUnderlier(string instrumentID, int routeID, string underlierTradableID);
        event TradeHistory.InstrumentEventHandler OnUpdateInstrumentEvent;
        /// <summary>
        /// The instrument is returned through an out parameter, so every normal return of an
        /// implementation must assign it.
        /// </summary>
        void GetInstrumentFromData(string[][] data, out global::Trading.Orders.IInstrument instrument);
        List<global::Trading.Orders.IInstrument> GetInstrumentsByInstrumentId(string instrumentID);
        List<global::Trading.Orders.IInstrument> GetInstrumentsByInstrumentIdRouteId(string instrumentID, int routeID);
        List<global::Trading.Orders.IInstrument> GetInstrumentsByTradableId(string tradableID);
        List<global::Trading.Orders.IInstrument> GetNonFixedInstrumentsByTradableID(string tradableID);
        Dictionary<string, List<global::Trading.Orders.IInstrument>> GetNonFixedInstrumentsByTradableIDs(List<string> tradableIDs);
        /// <summary>
        /// This is the async form of the dictionary lookup above; the token lets a caller cancel
        /// it.
        /// </summary>
        System.Threading.Tasks.Task<Dictionary<string, List<global::Trading.Orders.IInstrument>>> GetNonFixedInstrumentsByTradableIDsAsync(List<string> tradableIDs, System.Threading.CancellationToken token);
        List<global::Trading.Orders.IInstrument> GetNonFixedInstrumentListByAssetName(string assetName);
        void OnUpdateInstrument(global::Trading.Orders.IInstrument instr);
        List<global::Trading.Orders.IInstrument> GetOptionInstruments(InstrumentCache.OptionFilter filter);
        App.Messages.InstrumentInfo GetNonFixedInstrumentInfo(global::Trading.Orders.IInstrument instrument);
        bool UpdateYieldRate(global::Trading.Orders.IInstrument instrument);
        bool UpdateInstrument(global::Trading.Orders.IInstrument instrument);
        List<global::Trading.Orders.IInstrument> GetInstrumentsByDisplayName(string pattern);
        List<global::Trading.Orders.IInstrument> GetOptionsInstrumentsByUnderlierInstrument(global::Trading.Orders.IInstrument underlierInstrument);
    }

    /// <summary>
    /// Several values have more than one name: Allowed equals OK_SRC, Denied equals MISSING_SRC and
    /// Invisible, and Delayed equals WRONG_ROUTE_SRC and NoRow. Such names compare equal, and
    /// ToString may return any name for a shared value.
    /// </summary>
    public enum DataTelroNexte
    {
        Allowed = 0,
        Denied = 1,
        Delayed = 2,
        // The trackers' names of the states: the source may be shown, it is missing, or it links
        // the instrument to itself without a supported route.
        OK_SRC = Allowed,
        MISSING_SRC = Denied,
        WRONG_ROUTE_SRC = Delayed,
        Invisible = Denied,
        NoRow = Delayed
    }
}
