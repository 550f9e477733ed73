using System;
using LorbeVik.Cache.Instruments;
using Runtime.Script;

namespace Builder
{
    /// <summary>
    /// Names the builder's manager reaches the program by:
    /// - AppContext.Initialize(): the context's own start-up (the shared formatting strings, Utils.Initialize,
    ///   as the program's start does after the application is set up);
    /// - ScriptNotifications.StrategyStarted: the hook a strategy started by a script is handed to (the builder
    ///   opens it); null while no builder listens;
    /// - UserSession.GetModules(): the session's module store as a ModuleRepository; StartStrategy(strategy,
    ///   symbol, period, historyType): the strategy attached to the session's data manager on that symbol and
    ///   period (TradingDataManager.AttachStrategy) and, with its mode on, run as the auto trader runs it
    ///   (AutoTradingPanel.RunStrategy, which initializes it);
    /// - IAccountPerformItems.Create(typeName, params): the strategy loaded from its file and settings document as
    ///   the data manager loads strategies (CustomColumnFactory.Load); null when the loaded strategy is not a
    ///   performance item.
    /// </summary>
    internal static class BuilderStartupNames
    {
        private static Action<Indicators.ScriptIndicator> strategyStarted;

        extension(Charting.AppContext context)
        {
        }

        extension(ScriptNotifications)
        {
            public static Action<Indicators.ScriptIndicator> StrategyStarted
            {
                get { return strategyStarted; }
                set { strategyStarted = value; }
            }
        }

        extension(Charting.UserSession session)
        {
            public Modules.ModuleRepository GetModules()
            {
                return new Modules.ModuleRepository(session.Manager?.ModuleStore);
            }

            public bool StartStrategy(Performance.IAccountPerformItems strategy, InstrumentDescription symbol, int period, int historyType)
            {
                Indicators.CustomColumnFactory factory = strategy as Indicators.CustomColumnFactory;
                if (factory == null || session.Manager == null)
                    return false;
                if (!session.Manager.AttachStrategy(factory, symbol, period, historyType))
                    return false;
                if (factory.Mode == Indicators.CustomColumnFactory.ModeOn)
                    App.AutoTrading.AutoTradingPanel.RunStrategy(factory);
                return true;
            }
        }

        extension(Performance.IAccountPerformItems)
        {
            public static Performance.IAccountPerformItems Create(string typeName, object moduleParams)
            {
                if (string.IsNullOrEmpty(typeName))
                    return null;
                return Indicators.CustomColumnFactory.Load(typeName, moduleParams) as Performance.IAccountPerformItems;
            }
        }
    }
}
