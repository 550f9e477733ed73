namespace Charting
{
    /// <summary>
    /// The tool builders snap a point without asking whether it moved (SnapBehavior.TrySnap).
    /// </summary>
    public static class SnapBehaviorNames
    {
        public static void Snap(this SnapBehavior behavior, ChartWindow window, ref int screenX, ref int screenY)
        {
            behavior.TrySnap(window, ref screenX, ref screenY);
        }
    }
}
