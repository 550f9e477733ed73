namespace Recovery
{
    /// <summary>
    /// What the session brings back at start from the last run: the strategies the program saved when it closed
    /// (the trading data manager writes them at exit and reads them with LoadStrategies; those that were running are
    /// started again there).
    /// </summary>
    public static class RecoveryService
    {
        public static void StartRecovery()
        {
            Core2.AppContext.Instance.AccountData.Manager?.LoadStrategies();
        }
    }
}
