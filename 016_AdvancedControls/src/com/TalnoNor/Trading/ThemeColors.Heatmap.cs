using System.Drawing;

namespace com.TalnoNor.Trading;

/// <summary>
/// The three stops of the heatmap's symbol-cell gradient: the falling end and the rising end are the
/// theme's decrease and increase colours; until a theme sets the middle (no change), it is the
/// neutral cell tone of the industry level, on which the symbol font colour reads in every theme.
/// </summary>
public partial class ThemeColors
{
    public Color HeatmapPanelSymbolMinColor { get => HeatmapPanelSymbolDecreaseColor; set => HeatmapPanelSymbolDecreaseColor = value; }

    private Color? _heatmapPanelSymbolMidColor;
    public Color HeatmapPanelSymbolMidColor { get => _heatmapPanelSymbolMidColor ?? HeatmapPanelIndustryLevelBackgroundColor; set => _heatmapPanelSymbolMidColor = value; }

    public Color HeatmapPanelSymbolMaxColor { get => HeatmapPanelSymbolIncreaseColor; set => HeatmapPanelSymbolIncreaseColor = value; }
}
