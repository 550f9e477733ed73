namespace Screens
{
    /// <summary>How many trade servers the terminal is connected to: one (Single) or several (Multi).</summary>
    public enum TradeServerType
    {
        Single = 0,
        Multi = 1
    }
}
