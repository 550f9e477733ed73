namespace App.Panels
{
    /// <summary>
    /// A script the session runs: one of the trading manager's strategies. Its name is the file of its script module (as
    /// the script lookup names a project by its file), so a script with a running strategy can be told apart.
    /// </summary>
    public class RunningScript
    {
        private readonly Indicators.CustomColumnFactory strategy;

        public RunningScript(Indicators.CustomColumnFactory strategy)
        {
            this.strategy = strategy;
        }

        public string GetName()
        {
            var store = global::TradeHistory.TradeApplication.Instance?.TradeManager?.ModuleStore;
            var module = store?.FindByKey(strategy.ModuleName, global::Runtime.Shared.ProjectType.Strategy);
            return module != null ? module.FileName : strategy.ModuleName;
        }
    }
}
