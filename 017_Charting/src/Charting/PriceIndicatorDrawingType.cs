namespace Charting
{
    /// <summary>
    /// How the last price is shown on the price scale: a marker, a marker with a line across the
    /// chart, or not at all (the combo's 0, 1, 2).
    /// </summary>
    public enum PriceIndicatorDrawingType
    {
        ScaleMarker = 0,
        ScaleMarkerWithLine = 1,
        None = 2
    }
}
