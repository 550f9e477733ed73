using System.Drawing;

namespace ChartStyles
{
    /// <summary>
    /// The shared pen of a colour (see BrushCache).
    /// </summary>
    public static class PenCache
    {

        private static readonly System.Collections.Concurrent.ConcurrentDictionary<(int, float), Pen> widePens = new System.Collections.Concurrent.ConcurrentDictionary<(int, float), Pen>();

        /// <summary>The shared pen of a colour and width.</summary>
        public static Pen GetPen(Color color, float width)
        {
            return widePens.GetOrAdd((color.ToArgb(), width), key => new Pen(Color.FromArgb(key.Item1), key.Item2));
        }
    }
}
