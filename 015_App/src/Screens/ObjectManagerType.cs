namespace Screens
{
    /// <summary>
    /// The tabs of the chart's object manager (ChartObjectManagerForm), in the order it adds them: the
    /// chart's indicators, its drawn objects and its overlays. A chart action can open the manager on
    /// one of them.
    /// </summary>
    public enum ObjectManagerType
    {
        Indicators,
        DrawObjects,
        Overlays
    }
}
