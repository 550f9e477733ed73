namespace Instruments2
{
    /// <summary>What a modify request changes: the order itself, or its stop loss / take profit leg.</summary>
    public enum ModifyTarget
    {
        Order,
        StopLoss,
        TakeProfit
    }
}
