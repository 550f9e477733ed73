using System.Drawing;

namespace Charting
{
    /// <summary>
    /// A magnifying lens over the chart: the cross-hair is not drawn where the lens is. The chart
    /// has one only when one is set (AdvancedChartControl.Magnifier).
    /// </summary>
    public class ChartMagnifier
    {
        public Rectangle Bounds { get; set; }
        public bool Visible { get; set; }

        public bool HitTest(Point point)
        {
            return Visible && Bounds.Contains(point);
        }
    }
}
