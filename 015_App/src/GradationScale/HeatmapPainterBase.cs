using System.Drawing;

namespace GradationScale
{
    /// <summary>
    /// A layer the heatmap area paints over its tiles (its empty-state message, ...): Draw paints it
    /// for the current mouse position, ApplySettings takes the heatmap's settings again.
    /// </summary>
    internal abstract class HeatmapPainterBase
    {
        public abstract void Draw(Graphics gr, Point mousePoint);

        public abstract void ApplySettings();
    }
}
