namespace App.Panels
{
    /// <summary>The chart styles the chart panel's context menu offers.</summary>
    public enum ChartStyleKind
    {
        Candles,
        Bars,
        Line,
        Area,
        HeikinAshi,
    }
}
