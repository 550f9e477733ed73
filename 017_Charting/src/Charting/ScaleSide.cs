namespace Charting
{
    /// <summary>
    /// Where a price scale stands: the chart's normal (right-hand) scale, or the second,
    /// concurrent (left-hand) scale.
    /// </summary>
    public enum ScaleSide
    {
        normal = 0,
        Concurrent = 1,
        Right = normal,
        Left = Concurrent,
    }
}
