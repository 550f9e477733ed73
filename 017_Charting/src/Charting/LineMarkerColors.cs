using System.Drawing;

namespace Charting
{
    /// <summary>
    /// The marker colours of one line of a script indicator (Indicators.IndicatorLine) as the
    /// indicator plate draws them: a bar with a marker takes its colour instead of the line's.
    /// </summary>
    public class LineMarkerColors : CommonVectorStorage
    {
        private readonly Indicators.IndicatorLine line;

        public LineMarkerColors(Indicators.IndicatorLine line)
        {
            this.line = line;
        }

        /// <summary>The number of values of the line (a marker can sit on any of them).</summary>
        public int GetCount()
        {
            return line != null ? line.IndicCount : 0;
        }

        /// <summary>The marker colour at a value's position, Color.Empty where there is none.</summary>
        public Color GetColor(int index)
        {
            return line != null ? line.GetMarker(index) : Color.Empty;
        }
    }
}
