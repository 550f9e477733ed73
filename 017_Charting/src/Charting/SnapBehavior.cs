namespace Charting
{
    /// <summary>
    /// How a point being placed snaps to the bars: it moves the screen point to the snapped place and says whether it did.
    /// </summary>
    public interface SnapBehavior
    {
        bool TrySnap(ChartWindow window, ref int screenX, ref int screenY);
    }
}
