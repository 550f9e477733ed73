namespace ChartTools2
{
    /// <summary>
    /// What the level captions of a Fibonacci drawing show; the display-variants combo stores
    /// these numbers (0 none, 1 price, 2 percent, 3 percent and price).
    /// </summary>
    public enum LabelMode
    {
        Hide = 0,
        Price = 1,
        Percent = 2,
        PercentAndPrice = 3,

        // The names the drawings and their renderers use for the same modes.
        FibDrawWithNone = Hide,
        FibDrawWithPrice = Price,
        FibDrawWithPercent = Percent,
        FibDrawWithPriceAndPercent = PercentAndPrice,
        frtPrice = Price,
        frtPercent = Percent,
        frtPercentPrice = PercentAndPrice,
        pcntAndPrice = PercentAndPrice
    }
}
