namespace OrderTypes
{
    /// <summary>
    /// An order type by its protocol code (10031 market, 10030 limit, 10073 stop, ...), as a
    /// generated portfolio order carries it.
    /// </summary>
    public enum MarketDataField
    {
    }
}
