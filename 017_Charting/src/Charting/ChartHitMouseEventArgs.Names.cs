namespace Charting
{
    public partial class ChartHitMouseEventArgs
    {
        /// <summary>
        /// The window under the mouse (the hovered window the chart builds the arguments with), as
        /// the bar-pattern and bar-selection renderers name it.
        /// </summary>
        public ChartWindow HitWindow => CursorInObject;
        /// <summary>The hovered window under its hashed name (the data-source box and the draggable lines test and use it).</summary>
        public ChartWindow fas => CursorInObject;
        /// <summary>What the event hit, as the volume profile's tooltip asks it: the event itself, a hit when it is over a window.</summary>
        public ChartHitMouseEventArgs HitInfo => this;
        public bool IsHit => CursorInObject != null;
    }
}
