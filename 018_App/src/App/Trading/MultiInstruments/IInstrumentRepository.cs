using System;
using System.Collections.Generic;
using hr;
using Trading.Orders;

namespace App.Trading.MultiInstruments
{
    /// <summary>
    /// Quote source bound to one instrument; disposal ends its use.
    /// </summary>
    public interface IQuoteSource : IDisposable
    {
        bool IsAllowDataSource { get; }
        /// <summary>
        /// Allowed state agrees with IsAllowDataSource and IsDelayedDataSource in meaning: Denied
        /// blocks data, Delayed serves late quotes.
        /// </summary>
        DataTelroNexte DataSourceAllowedState { get; }
        bool IsDelayedDataSource { get; }
        void Subscribe();
        void Unsubscribe();
        DataSourceInfo GetInfo();
        event Action OnNewQuote;
        GAIB Instrument { get; }
        /// <summary>
        /// The collapsed flag is passed with the instrument; the bool result reports whether the
        /// instrument was applied.
        /// </summary>
        bool ApplyInstrument(GAIB inst, bool collapsed);
        string CustomText { get; }
    }

    /// <summary>
    /// Instrument queries keyed by tradable id, instrument id and route id; a tradable id can map
    /// to several instruments across routes.
    /// </summary>
    public interface IInstrumentRepository : global::Charting.IInstrumentProvider
    {
        GAIB GetInstrumentByTradableIdRouteId(string tradableID, int routeID);
        List<GAIB> GetSourcesInstrumentsByTradableIdRouteId(string tradableID, int routeID);
        LorbeVik.Cache.Instruments.InstrumentDescription GetCorrectInstrumentNameForContiniouseContract(GAIB underlier);
        List<GAIB> GetInstrumentListByType();
        GAIB FindUnderlier(string instrumentID, int routeID, string underlierTradableID);
        event TradeHistory.InstrumentEventHandler OnUpdateInstrumentEvent;
        /// <summary>
        /// The result comes back through the out parameter from rows of string fields.
        /// </summary>
        void GetInstrumentFromData(string[][] data, out GAIB instrument);
        List<GAIB> GetInstrumentsByInstrumentId(string instrumentID);
        List<GAIB> GetInstrumentsByInstrumentIdRouteId(string instrumentID, int routeID);
        List<GAIB> GetInstrumentsByTradableId(string tradableID);
        List<GAIB> GetNonFixedInstrumentsByTradableID(string tradableID);
        /// <summary>
        /// Batch form keyed by each requested tradable id; the async version can be stopped through
        /// the token.
        /// </summary>
        Dictionary<string, List<GAIB>> GetNonFixedInstrumentsByTradableIDs(List<string> tradableIDs);
        System.Threading.Tasks.Task<Dictionary<string, List<GAIB>>> GetNonFixedInstrumentsByTradableIDsAsync(List<string> tradableIDs, System.Threading.CancellationToken token);
        List<GAIB> GetNonFixedInstrumentListByAssetName(string assetName);
        void OnUpdateInstrument(GAIB instr);
        List<GAIB> GetOptionInstruments(InstrumentCache.OptionFilter filter);
        App.Messages.InstrumentInfo GetNonFixedInstrumentInfo(GAIB instrument);
        bool UpdateYieldRate(GAIB instrument);
        bool UpdateInstrument(GAIB instrument);
        List<GAIB> GetInstrumentsByDisplayName(string pattern);
        List<GAIB> GetOptionsInstrumentsByUnderlierInstrument(GAIB underlierInstrument);
    }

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
