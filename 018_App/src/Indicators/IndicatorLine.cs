using System.Collections.Generic;
using System.Drawing;

namespace Indicators
{
    /// <summary>
    /// One output line of a script indicator on the chart: its values are the indicator's data
    /// vector of that line; markers colour single points of it. Marker positions count from the
    /// oldest value.
    /// </summary>
    public class IndicatorLine
    {
        private readonly TradeHistory.IVectorCollection data;
        private readonly int line;
        private readonly Dictionary<int, Color> markers = new Dictionary<int, Color>();

        public IndicatorLine(TradeHistory.IVectorCollection data, int line)
        {
            this.data = data;
            this.line = line;
        }

        /// <summary>
        /// Number of values of the line.
        /// </summary>
        public int IndicCount => data[line].Length;

        public void SetMarker(int index, Color color)
        {
            markers[index] = color;
        }

        public void RemoveMarker(int index)
        {
            markers.Remove(index);
        }

        public void ClearMarkers()
        {
            markers.Clear();
        }

        /// <summary>
        /// The marker colour at a position, Color.Empty where there is none.
        /// </summary>
        public Color GetMarker(int index)
        {
            Color color;
            return markers.TryGetValue(index, out color) ? color : Color.Empty;
        }
    }
}
