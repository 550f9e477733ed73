/*
 * Declares the data-source side of instrument handling. It covers a disposable per-instrument
 * quote source with a three-state subscription status and a notifier with an instrument event. It
 * also covers a cache interface for finding instruments by tradable id, instrument id, route,
 * asset, pattern or underlier. Last is a registry of portfolio instruments that loads, saves,
 * registers and renames entries and reports changes through events.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using App.Messages;
using Charting;
using OrderTypes;
using TradeHistory;
using LorbeVik.Cache.Instruments;

namespace App.DataSource
{
    /// <summary>
    /// Unsubscribed is 0, so an unassigned field of this type, or default(SubscriptionState), reads
    /// as Unsubscribed.
    /// </summary>
    public enum SubscriptionState
    {
        Unsubscribed = 0,
        Pending = 1,
        Subscribed = 2,
    }

    /// <summary>
    /// Extends IDisposable, so every implementation supplies Dispose and can be used in a using
    /// statement.
    /// </summary>
    public interface DataSourceBase : IDisposable
    {
        bool IsAllowDataSource { get; }
        SubscriptionState DataSourceAllowedState { get; }
        bool IsDelayedDataSource { get; }
        void Subscribe();
        void Unsubscribe();
        DataSourceInfo GetInfo();
        event Action OnNewQuote;
        IInstrument Instrument { get; }
        bool ApplyInstrument(IInstrument inst, bool collapsed);
        string CustomText { get; }
    }

    public interface IInstrumentNotifier
    {
        void NotifyInstrument(IInstrument instrument);
        event InstrumentCache.InstrumentBarHandler InstrumentEvent;
    }

    public interface InstrumentCache2 : IInstrumentProvider
    {
        /// <summary>
        /// FindInstrument returns one instrument for a tradable id and route id; FindInstruments
        /// takes the same keys and returns a List.
        /// </summary>
        IInstrument FindInstrument(string tradableID, int routeID);
        List<IInstrument> FindInstruments(string tradableID, int routeID);
        IInstrument FindInstrumentById(string instrumentID, int routeID);
        /// <summary>
        /// An instrument already loaded in a cache, or null; nothing is asked from the server.
        /// </summary>
        IInstrument FindLoadedInstrument(InstrumentDescription instrumentDescription);
        /// <summary>
        /// The continuous contracts of the tradable on the trading routes fed by the quote route;
        /// they take the tradable's quotes as their data source.
        /// </summary>
        List<IInstrument> GetRelatedContiniousInstruments(string tradableID, int quoteRouteID);
        InstrumentDescription GetDescription(IInstrument underlier);
        List<IInstrument> GetAllInstruments();
        IInstrument FindUnderlyingInstrument(string instrumentID, int routeID, string underlierTradableID);
        event InstrumentEventHandler InstrumentsChanged;
        /// <summary>
        /// Returns void and hands its result back only through the out parameter, which C# requires
        /// the method to assign before it returns normally; data is a jagged array of string rows.
        /// </summary>
        void TryParseInstrument(string[][] data, out IInstrument instrument);
        List<IInstrument> FindInstrumentsById(string instrumentID);
        List<IInstrument> FindInstrumentsByRoute(string instrumentID, int routeID);
        List<IInstrument> GetInstrumentsForTradable(string tradableID);
        List<IInstrument> FindInstrumentsByTradableId(string tradableID);
        List<IInstrument> FindInstrumentsByAsset(string assetName);
        void RemoveInstrument(IInstrument instr);
        List<IInstrument> GetCachedInstruments();
        InstrumentListResponse GetInstrumentInfo(IInstrument instrument);
        bool IsInstrumentAvailable(IInstrument instrument);
        bool IsInstrumentSubscribed(IInstrument instrument);
        List<IInstrument> FindInstrumentsByPattern(string pattern);
        List<IInstrument> FindInstrumentsByUnderlier(IInstrument underlierInstrument);
    }

    public interface IInstrumentRegistry
    {
        bool IsLoaded { get; set; }
        global::Trading.Orders.PortfolioInstrument FindByDescription(InstrumentDescription name);
        /// <summary>
        /// Both lists have public setters, so a caller can replace the whole list rather than only
        /// change its contents.
        /// </summary>
        List<SyntheticInstrument> ActiveInstruments { get; set; }
        List<SyntheticInstrument> PendingInstruments { get; set; }
        void Load();
        void Save();
        bool Contains(InstrumentDescription name);
        bool ContainsId(string tradableId);
        void Register(global::Trading.Orders.PortfolioInstrument instr);
        List<global::Trading.Orders.PortfolioInstrument> Instruments { get; }
        event Action<InstrumentDescription> InstrumentAdded;
        event Action<InstrumentDescription> InstrumentRemoved;
        /// <summary>
        /// InstrumentReplaced carries two descriptions, where the other instrument events carry
        /// one.
        /// </summary>
        event Action<InstrumentDescription, InstrumentDescription> InstrumentReplaced;
        event Action<InstrumentDescription> InstrumentUpdated;
        event Action RegistryChanged;
        void Unregister(global::Trading.Orders.PortfolioInstrument instr);
        /// <summary>
        /// Renaming is asynchronous: the Task completes with a string.
        /// </summary>
        Task<string> RenameInstrument(global::Trading.Orders.PortfolioInstrument mlt, string newName);
        /// <summary>
        /// isHidden defaults to false, so a call to CreateInstrument() with no arguments passes
        /// false.
        /// </summary>
        global::Trading.Orders.PortfolioInstrument CreateInstrument(bool isHidden = false);
    }
}
