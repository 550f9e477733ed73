using System.Drawing;

namespace GradationScale
{
    /// <summary>
    /// A stock's tile on the heatmap: the stock's data (which the info strip shows and the panel links by), the colour
    /// of its change on the colour scale and whether its scale cell is switched off (the tile is then greyed).
    /// </summary>
    internal class SymbolMapItem : __nbd344a21d3dfc49231e159de.MapHitResult
    {
        private readonly HeatmapData data;

        internal SymbolMapItem(HeatmapData data)
        {
            this.data = data;
        }

        /// <summary>The colour of the stock's change on the colour scale.</summary>
        internal Color Color { get; set; }

        /// <summary>The stock's colour-scale cell is switched off.</summary>
        internal bool Dimmed { get; set; }

        internal double Weight { get; set; }

        public HeatmapData GetHeatmapData()
        {
            return data;
        }

        /// <summary>The tile's stock (= GetHeatmapData), under the name the panel's symbol link reads it by.</summary>
        public HeatmapData InstrumentData()
        {
            return data;
        }
    }
}
