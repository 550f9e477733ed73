namespace Charting
{
    public partial class ChartHitMouseEventArgs
    {
        public bool IsHit => CursorInObject != null;
    }
}
