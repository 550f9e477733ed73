namespace Core2
{
    /// <summary>
    /// Sets the application up for a start that does not go through the program's own start (the builder's
    /// Startup): the trading application (its data manager, connection list and script folders), once - a
    /// program already started keeps what it has.
    /// </summary>
    public class Bootstrapper
    {
        public Bootstrapper()
        {
            TradeHistory.TradeApplication app = TradeHistory.TradeApplication.Instance;
            if (app != null && app.TradeManager == null)
            {
                app.Initialize();
            }
        }
    }
}
