namespace TradeApi.Indicators
{
    /// <summary>
    /// A mark set on a bar through BarStamps.Set.
    /// </summary>
    public interface IBarStampElement
    {
        BarStampType Type { get; }
    }
}
