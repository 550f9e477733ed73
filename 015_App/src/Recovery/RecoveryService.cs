namespace Recovery
{
    /// <summary>
    /// What the session brings back at start from the last run: the strategies the program saved when it closed
    /// (the trading data manager writes them at exit and reads them with LoadStrategies). Those that were running
    /// come back with their mode on but not initialized, and are run again as the auto trader's start runs them.
    /// </summary>
    public static class RecoveryService
    {
        public static void StartRecovery()
        {
            TradeHistory.TradingDataManager manager = global::Charting.UserSession.Current.Manager;
            if (manager == null)
                return;
            manager.LoadStrategies();
            foreach (Indicators.CustomColumnFactory strategy in manager.StrategyList)
            {
                if (strategy.Mode == Indicators.CustomColumnFactory.ModeOn)
                    App.AutoTrading.AutoTradingPanel.RunStrategy(strategy);
            }
        }
    }
}
