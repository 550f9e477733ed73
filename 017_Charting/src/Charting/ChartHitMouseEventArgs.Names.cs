namespace Charting
{
    public partial class ChartHitMouseEventArgs
    {
        /// <summary>What the event hit, as the volume profile's tooltip asks it: the event itself, a hit when it is over a window.</summary>
        public ChartHitMouseEventArgs HitInfo => this;
        public bool IsHit => CursorInObject != null;
    }
}
