namespace Permissions
{
    /// <summary>What the user's rights allow a strategy: to run, it needs an account that may trade.</summary>
    public static class TradingPermissions
    {
        public static bool CanRun(Indicators.CustomColumnFactory strategy)
        {
            TradeHistory.TradingDataManager manager = TradeHistory.TradeApplication.Instance?.TradeManager;
            return strategy != null && strategy.Account != null && manager != null && manager.IsFunctionAllowed("FUNCTION_TRADING", strategy.Account);
        }
    }
}
