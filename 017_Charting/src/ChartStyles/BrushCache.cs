using System.Collections.Concurrent;
using System.Drawing;

namespace ChartStyles
{
    /// <summary>
    /// One shared solid brush and pen a colour, for drawing code that asks for them on every paint.
    /// The cached objects belong to the cache: callers don't dispose them.
    /// </summary>
    public static class BrushCache
    {
        private static readonly ConcurrentDictionary<int, SolidBrush> brushes = new ConcurrentDictionary<int, SolidBrush>();
        private static readonly ConcurrentDictionary<int, Pen> pens = new ConcurrentDictionary<int, Pen>();

        public static SolidBrush GetBrush(Color color)
        {
            return brushes.GetOrAdd(color.ToArgb(), argb => new SolidBrush(Color.FromArgb(argb)));
        }

        public static Pen GetPen(Color color)
        {
            return pens.GetOrAdd(color.ToArgb(), argb => new Pen(Color.FromArgb(argb)));
        }
    }
}
