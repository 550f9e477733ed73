namespace Optimization
{
    /// <summary>The simulated account a back test trades on: its trading state (orders and positions).</summary>
    internal class BacktestAccount
    {
        private readonly Core2.TradingState state = new Core2.TradingState();

        /// <summary>The account's trading state (a Core2.TradingState).</summary>
        internal object GetState()
        {
            return state;
        }
    }
}
