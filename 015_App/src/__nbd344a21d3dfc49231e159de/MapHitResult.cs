using System.Drawing;

namespace __nbd344a21d3dfc49231e159de
{
    /// <summary>
    /// A place on the heatmap a point can hit: a sector, an industry or a stock's tile, with its rectangle on the map
    /// and whether the current filter shows it. The hashed names are the ones the heatmap's area control calls them by:
    /// __na6fd15b10f33a7047d6079c5 = shown, __n7917e90db1f0e9c080a717b6 = bounds.
    /// </summary>
    internal abstract class MapHitResult
    {
        /// <summary>The area's rectangle on the map (empty until laid out).</summary>
        internal Rectangle Bounds { get; set; }

        /// <summary>The current filter shows the area.</summary>
        internal bool Visible { get; set; } = true;

    }
}
