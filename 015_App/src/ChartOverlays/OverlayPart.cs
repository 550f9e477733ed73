namespace ChartOverlays
{
    /// <summary>
    /// The parts of an overlay series whose colour the overlay screen edits, each with its label and colour
    /// button: bar body, bar border, wick, high-low bar, solid price line, doji, histogram line.
    /// </summary>
    public enum OverlayPart
    {
        BarsBody,
        BarsBorder,
        Wick,
        BarsHiLow,
        SolidPrice,
        Doji,
        HistogramLine
    }
}
