using System.Drawing;

namespace com.TalnoNor.Trading;

/// <summary>
/// The frame a tab host draws around the selected tab's content, which no theme sets: until a theme sets
/// them, the outer line is the standard tab strip's border and the inner line the selected tab's face.
/// </summary>
public partial class ThemeColors
{
    private Color? _tabFrameOuterBorder;
    public Color TabFrameOuterBorder { get => _tabFrameOuterBorder ?? Tabs_StandartBorderColor; set => _tabFrameOuterBorder = value; }

    private Color? _tabFrameInnerBorder;
    public Color TabFrameInnerBorder { get => _tabFrameInnerBorder ?? Tabs_StandartTabItemSelectedColor; set => _tabFrameInnerBorder = value; }
}
