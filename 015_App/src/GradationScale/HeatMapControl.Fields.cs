using Coloring;
using Maps;

namespace GradationScale
{
    // The heatmap's settings holder (see HeatMapControl.cs).
    using HeatMapSettings = Heatmap2.HeatmapSettingsHolder;
    partial class HeatMapControl
    {
        private string _guid;
        private HeatMapSettings _settings;
        private ColorScale _colorScale;
        private HeatmapBottomControl _bottomControl;
        private HeatmapAreaControl _areaControl;
        private Heatmap2.StockTile _selectedItem;
        /// <summary>Where the mouse last moved on the map (the hovered tile is found there again when the map reloads).</summary>
        private System.Drawing.Point _mouseLocation;
    }
}
