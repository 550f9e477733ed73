using System.Drawing;

namespace com.TalnoNor.Trading;

/// <summary>
/// Slots of the main window's side bar and its sliding panel that no theme sets. Until a theme sets one:
/// the sliding panel's background (and the checked side-bar button's fill, which joins it) is the side
/// panels' collapsible background, the checked side-bar button's border is the active window border, and
/// the panel's empty-state placeholder is drawn in the text boxes' watermark colour.
/// </summary>
public partial class ThemeColors
{
    private Color? _slidingPanel_BackgroundColor;
    public Color SlidingPanel_BackgroundColor { get => _slidingPanel_BackgroundColor ?? CollapsiblePanel_BackColor; set => _slidingPanel_BackgroundColor = value; }

    private Color? _sidebarControl_Selected_Border;
    public Color SidebarControl_Selected_Border { get => _sidebarControl_Selected_Border ?? Window_ActiveBorderColor; set => _sidebarControl_Selected_Border = value; }

    private Color? _slidingPanel_Placeholder_ForeColor;
    public Color SlidingPanel_Placeholder_ForeColor { get => _slidingPanel_Placeholder_ForeColor ?? TextBox_Foreground_WaterMark_Color; set => _slidingPanel_Placeholder_ForeColor = value; }
}
