namespace Screens
{
    /// <summary>
    /// The session's saved basket orders as the main window reloads them after a new connection: each order's
    /// account and instrument are looked up again in the new data (TradingDataManager.RefreshBaskets).
    /// </summary>
    internal class SessionOrderBasket
    {
        private readonly TradeHistory.TradingDataManager manager;

        public SessionOrderBasket(TradeHistory.TradingDataManager manager)
        {
            this.manager = manager;
        }

        public void Reload()
        {
            manager.RefreshBaskets();
        }
    }
}
