namespace App.AutoTrading
{
    /// <summary>Whether a strategy trades: stopped or running.</summary>
    public enum TradingState
    {
        Stopped,
        Running
    }
}
