/*
 * Snap behaviour that never snaps: TrySnap leaves the coordinates untouched and returns false.
 */
namespace Charting
{
    public class NoSnapBehavior : SnapBehavior
    {
        public bool TrySnap(ChartWindow window, ref int screenX, ref int screenY)
        {
            return false;
        }
    }
}
