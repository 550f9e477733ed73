namespace BrokerMessageKind
{
    /// <summary>The side of the order a report is about (its "Operation" row: Buy, Sell); None when the report names none.</summary>
    public enum OrderSide
    {
        None = 0,
        Buy = 1,
        Sell = 2,
    }
}
