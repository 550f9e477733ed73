using ProjectModel;
using System;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using LorbeVik.Cache.Instruments;
using LorbeVik.Indicator.Base;

namespace Indicators
{
    /// <summary>
    /// Kind0 is the default, 0.
    /// </summary>
    public enum ScriptKind : int
    {
        Kind0 = 0,
        Kind1 = 1,
        Kind2 = 2
    }

    public enum ScriptStatus : int
    {
        Status0 = 0,
        Status1 = 1
    }

    public delegate void ScriptErrorHandler(object sender, Exception ex);

    /// <summary>
    /// The phases run without gaps from 0 to 6.
    /// </summary>
    public enum ScriptPhase : int
    {
        Phase0 = 0,
        Phase1 = 1,
        Phase2 = 2,
        Phase3 = 3,
        Phase4 = 4,
        Phase5 = 5,
        Phase6 = 6,
        // A strategy is active from its Init and completed by Complete (the last phase).
        Active = Phase1,
        Completed = Phase6
    }

    public enum ScriptContextKind : int
    {
        Context0 = 0,
        Context1 = 1,
        Context2 = 2,
        // The back tester's own copies of a module (its tester chart).
        Backtesting = 3
    }

    public enum CacheLinkKind : int
    {
        Link0 = 0,
        Link1 = 1
    }

    /// <summary>
    /// The interface is IDisposable, so whoever creates an item must dispose it.
    /// </summary>
    public interface IScriptItem : IDisposable
    {
        Charting3.ChartHost Parent { get; set; }

        string Name { get; set; }

        /// <summary>The indicator's settings list (both the vector and the script indicators have it).</summary>
        System.Collections.ArrayList Properties { get; }

        int Period { get; }

        com.TalnoNor.Trading.cash.PriceType PriceType { get; set; }
        string Key { get; }

        LorbeVik.Cache.Instruments.InstrumentDescription InstrumentDescription { get; set; }
        int HistoryType { get; }

        TradeHistory.IVectorCollection Data { get; }

        /// <summary>
        /// The overloads without an index act on the current element. The indexed overloads address
        /// a position in Data.
        /// </summary>
        double GetValue(int index);

        double GetValue();

        void SetValue(int index, double value);

        void SetValue(double value);

        int Count { get; }

        event ScriptErrorHandler OnError;

        /// <summary>
        /// The newThread flag chooses whether the refresh runs on a new thread.
        /// </summary>
        void Refresh(int count, bool newThread);

        void Refresh(bool newThread);

        /// <summary>
        /// callFromRefresh defaults to false for quotes that arrive live.
        /// </summary>
        void OnQuote(Charting3.ChartHost ci,
             bool callBound,
             bool callFromRefresh = false);

        void NextBar(bool callBound, bool isHistory);

        /// <summary>
        /// The bool result reports whether initialization succeeded. async chooses the mode.
        /// </summary>
        bool Init(bool async);

        void Complete();

        /// <summary>
        /// false says the computed values no longer match the settings (for example after the
        /// settings screen changed them), so the next Refresh starts from Init again. true leaves
        /// the item as it is.
        /// </summary>
        void SetCalculated(bool calculated);

        Charting.IChartHost MainChart { get; set; }

        Charting3.TimeFrameInfo TimeFrameInfo { get; set; }

        bool RecalculateRange { get; }

        ScriptContextKind UsingContext { get; set; }

        /// <summary>
        /// The spelling CasheItemLinkingType is part of the public name.
        /// </summary>
        CacheLinkKind CasheItemLinkingType { get; set; }
    }
}
