namespace Trading.Orders
{
    /// <summary>
    /// Three members, 0 to 2. The zero member is also the default value.
    /// </summary>
    public enum PriceMode
    {
        PriceModeValue0,

        PriceModeValue1,

        PriceModeValue2,

        /// <summary>
        /// Regular: prices as they are; Up and Down: the direction a price is stepped through
        /// the tick table.
        /// </summary>
        Regular = PriceModeValue0,

        Up = PriceModeValue1,

        Down = PriceModeValue2
    }
}
