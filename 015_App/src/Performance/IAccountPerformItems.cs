using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Instruments;

namespace Performance
{
    /// <summary>
    /// The performance items of a strategy that runs on an account (a script runtime, Indicators.IScriptRuntime,
    /// with what makes it a strategy): its name and script, its account, its run state, the instruments it trades
    /// and the handlers by which the panels follow that list, and the order it was made for.
    /// </summary>
    public interface IAccountPerformItems : Indicators.IScriptRuntime, IDisposable
    {
        string Name { get; }

        /// <summary>The run state: 0 while the strategy is stopped.</summary>
        int State { get; }

        Account Account { get; }

        /// <summary>The account's data-cache object (a DataCacheBusinessObject) that holds the strategy's orders and positions.</summary>
        object BusinessObject { get; }

        /// <summary>The path of the strategy's script file.</summary>
        string GetScriptPath();

        string GetAccountName();

        List<InstrumentDescription> Instruments { get; }

        void AddInstrumentsChangedHandler(Action handler);

        void RemoveInstrumentsChangedHandler(Action handler);

        /// <summary>Whether the main window has already handed this item to its panels.</summary>
        bool IsProcessed();

        /// <summary>The id of the order the item was made for (0 when none).</summary>
        long GetOrderId();

        /// <summary>Raised for each order the strategy places while it runs (the builder's orders panel adds its row).</summary>
        event Indicators.OpenOrderEventHandler AddOrderEvent;

        /// <summary>Whether the order of that key passes the strategy's currency filter (the orders the panel lists).</summary>
        bool FilterByCurrency(string orderKey);

        /// <summary>The account's data-cache object holding the strategy's positions (BusinessObject, typed as the position panel reads it).</summary>
        com.TalnoNor.Trading.cache.DataCacheBusinessObject HoldingsBox { get; }

        /// <summary>Whether the position of that id is one of the strategy's (the positions the panel lists).</summary>
        bool FlatIDs(string positionId);

        /// <summary>The strategy's settings (what its console version saves).</summary>
        System.Collections.ArrayList Properties { get; }

        /// <summary>Raised for each position message of the strategy's run (the builder's positions panel follows them).</summary>
        event Indicators.PositionEventHandler PositionClosed;
    }
}
