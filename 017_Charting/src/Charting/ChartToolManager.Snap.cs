namespace Charting
{
    /// <summary>
    /// How a dragged drawing's point snaps to the bars (set by ApplyNewSnapMode).
    /// </summary>
    public partial class ChartToolManager
    {
        private SnapBehavior snapMode = SnapBehaviorFactory.Create(false);
    }
}
