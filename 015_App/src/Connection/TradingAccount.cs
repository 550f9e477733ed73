namespace Connection
{
    /// <summary>
    /// The trading side of the accounts as the program sets it up once the login screen has closed (the main
    /// window's startup tasks): the trading words of orders and positions (Buy / Sell, Long / Short) are taken in the
    /// language chosen there.
    /// </summary>
    public sealed class TradingAccount
    {
        private TradingAccount()
        {
        }
    }
}
