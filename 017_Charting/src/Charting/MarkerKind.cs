namespace Charting
{
    /// <summary>
    /// What a label on the price scale marks: the last price, an order, a drawing's price, ...
    /// </summary>
    public enum MarkerKind
    {
        Price = 0,
        Order = 1,
        StopEntry = 2,
        PriceLabel = 3,
        PriceScaleLabel = 4,
        HorizontalLine = 5,
        LeftPlate = 6,
        Volume = 7,
    }
}
