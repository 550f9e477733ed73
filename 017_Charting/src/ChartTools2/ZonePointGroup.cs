using System.Collections.Generic;
using System.Linq;
using ChartStyles;

namespace ChartTools2
{
    /// <summary>
    /// One price projection zone: the swing points that lie within the zone's height of their
    /// running average, in bar order. The zone spans the time from its first to its last point.
    /// </summary>
    public class ZonePointGroup
    {
        public ZonePointGroup(List<ChartPoint> points)
        {
            Points = points;
        }

        public List<ChartPoint> Points { get; private set; }

        /// <summary>The zone's centre price: the average price of its points.</summary>
        public double GetAverage()
        {
            return Points.Count == 0 ? 0 : Points.Average(p => p.getVal());
        }

        public double GetStart()
        {
            return Points.Count == 0 ? 0 : Points[0].GetTime();
        }

        public double GetEnd()
        {
            return Points.Count == 0 ? 0 : Points[Points.Count - 1].GetTime();
        }
    }
}
