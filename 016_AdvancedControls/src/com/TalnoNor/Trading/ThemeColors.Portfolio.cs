using System.Drawing;

namespace com.TalnoNor.Trading;

/// <summary>
/// The border the portfolio panels draw around their side-by-side containers (groups, accounts), which no
/// theme sets: until a theme sets it, the windows' default border (the colour the metric cards' border
/// has in the light theme).
/// </summary>
public partial class ThemeColors
{
    private Color? _advancedPanel_AlternativeBorderColor;
    public Color AdvancedPanel_AlternativeBorderColor { get => _advancedPanel_AlternativeBorderColor ?? Window_BorderDefault; set => _advancedPanel_AlternativeBorderColor = value; }
}
