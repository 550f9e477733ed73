namespace Trading.Orders
{
    /// <summary>
    /// Three members, 0 to 2. The zero member is also the default value.
    /// </summary>
    public enum PriceMode
    {
        PriceModeValue0,

        PriceModeValue1,

        PriceModeValue2
    }
}
