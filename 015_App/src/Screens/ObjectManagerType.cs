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
        Overlays,

        /// <summary>
        /// No preset tab: the manager opens on its default one (ChartObjectManagerForm.ShowForPanel turns any value
        /// that is not one of the three tabs into DrawObjects). The chart menu's "all objects" entry is the same.
        /// </summary>
        None = -1,
        All = None
    }
}
