using System.Drawing;

namespace com.TalnoNor.Trading;

/// <summary>
/// The three stops of the heatmap's symbol-cell gradient: the falling end and the rising end are the
/// theme's decrease and increase colours; until a theme sets the middle (no change), it is the
/// neutral cell tone of the industry level, on which the symbol font colour reads in every theme.
/// </summary>
public partial class ThemeColors
{

    private Color? _heatmapPanelSymbolMidColor;
    public Color HeatmapPanelSymbolMidColor { get => _heatmapPanelSymbolMidColor ?? HeatmapPanelIndustryLevelBackgroundColor; set => _heatmapPanelSymbolMidColor = value; }

    // Until a theme sets them: the caption labels of the heatmap's info window (the IPO header's
    // last/change/market-cap captions) use the labels' secondary font colour, and a gradation-scale
    // interval switched off is filled like a disabled heatmap toolbar button.
    private Color? _heatmapInfoWindowLabelForeColor;
    public Color HeatmapInfoWindowLabelForeColor { get => _heatmapInfoWindowLabelForeColor ?? LabelForeColor; set => _heatmapInfoWindowLabelForeColor = value; }

    private Color? _heatmapGradationScale_IntervalInactiveColor;
    public Color HeatmapGradationScale_IntervalInactiveColor { get => _heatmapGradationScale_IntervalInactiveColor ?? Button_HeatmapToolbarButton_BackgroundDisabledColor; set => _heatmapGradationScale_IntervalInactiveColor = value; }
}
