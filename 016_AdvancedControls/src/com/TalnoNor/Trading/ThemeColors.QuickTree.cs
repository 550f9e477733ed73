using System.Drawing;

namespace com.TalnoNor.Trading;

/// <summary>
/// The node tree's slots that no theme sets: the small nodes, a group node's description and the selected
/// node's border. Until a theme sets one, it reads the regular node's colour it stands beside (a small node
/// is the same node drawn smaller; the group's description is a description; the border of the selected
/// node is its background).
/// </summary>
public partial class ThemeColors
{
    private Color? _quickTree_NodeSmall_BackgroundSelectedColor;
    public Color QuickTree_NodeSmall_BackgroundSelectedColor { get => _quickTree_NodeSmall_BackgroundSelectedColor ?? QuickTree_Node_BackgroundSelectedColor; set => _quickTree_NodeSmall_BackgroundSelectedColor = value; }

    private Color? _quickTree_NodeSmall_ForegroundSelectedColor;
    public Color QuickTree_NodeSmall_ForegroundSelectedColor { get => _quickTree_NodeSmall_ForegroundSelectedColor ?? QuickTree_Node_ForegroundSelectedColor; set => _quickTree_NodeSmall_ForegroundSelectedColor = value; }

    private Color? _quickTree_NodeSmall_Collapsed_ForegroundDefaultColor;
    public Color QuickTree_NodeSmall_Collapsed_ForegroundDefaultColor { get => _quickTree_NodeSmall_Collapsed_ForegroundDefaultColor ?? QuickTree_Node_Collapsed_ForegroundDefaultColor; set => _quickTree_NodeSmall_Collapsed_ForegroundDefaultColor = value; }

    private Color? _quickTree_NodeSmall_Collapsed_ForegroundHoverColor;
    public Color QuickTree_NodeSmall_Collapsed_ForegroundHoverColor { get => _quickTree_NodeSmall_Collapsed_ForegroundHoverColor ?? QuickTree_Node_Collapsed_ForegroundHoverColor; set => _quickTree_NodeSmall_Collapsed_ForegroundHoverColor = value; }

    private Color? _quickTree_NodeSmall_Collapsed_ForegroundSelectedDefaultColor;
    public Color QuickTree_NodeSmall_Collapsed_ForegroundSelectedDefaultColor { get => _quickTree_NodeSmall_Collapsed_ForegroundSelectedDefaultColor ?? QuickTree_Node_Collapsed_ForegroundSelectedDefaultColor; set => _quickTree_NodeSmall_Collapsed_ForegroundSelectedDefaultColor = value; }

    private Color? _quickTree_NodeSmall_Collapsed_ForegroundSelectedHoverColor;
    public Color QuickTree_NodeSmall_Collapsed_ForegroundSelectedHoverColor { get => _quickTree_NodeSmall_Collapsed_ForegroundSelectedHoverColor ?? QuickTree_Node_Collapsed_ForegroundSelectedHoverColor; set => _quickTree_NodeSmall_Collapsed_ForegroundSelectedHoverColor = value; }

    private Color? _quickTree_NodeSmall_Expanded_ForegroundDefaultColor;
    public Color QuickTree_NodeSmall_Expanded_ForegroundDefaultColor { get => _quickTree_NodeSmall_Expanded_ForegroundDefaultColor ?? QuickTree_Node_Expanded_ForegroundDefaultColor; set => _quickTree_NodeSmall_Expanded_ForegroundDefaultColor = value; }

    private Color? _quickTree_NodeSmall_Expanded_ForegroundHoverColor;
    public Color QuickTree_NodeSmall_Expanded_ForegroundHoverColor { get => _quickTree_NodeSmall_Expanded_ForegroundHoverColor ?? QuickTree_Node_Expanded_ForegroundHoverColor; set => _quickTree_NodeSmall_Expanded_ForegroundHoverColor = value; }

    private Color? _quickTree_NodeSmall_Expanded_ForegroundSelectedDefaultColor;
    public Color QuickTree_NodeSmall_Expanded_ForegroundSelectedDefaultColor { get => _quickTree_NodeSmall_Expanded_ForegroundSelectedDefaultColor ?? QuickTree_Node_Expanded_ForegroundSelectedDefaultColor; set => _quickTree_NodeSmall_Expanded_ForegroundSelectedDefaultColor = value; }

    private Color? _quickTree_NodeSmall_Expanded_ForegroundSelectedHoverColor;
    public Color QuickTree_NodeSmall_Expanded_ForegroundSelectedHoverColor { get => _quickTree_NodeSmall_Expanded_ForegroundSelectedHoverColor ?? QuickTree_Node_Expanded_ForegroundSelectedHoverColor; set => _quickTree_NodeSmall_Expanded_ForegroundSelectedHoverColor = value; }

    private Color? _quickTree_NodeSmall_DescriptionForegroundSelectedColor;
    public Color QuickTree_NodeSmall_DescriptionForegroundSelectedColor { get => _quickTree_NodeSmall_DescriptionForegroundSelectedColor ?? QuickTree_Node_DescriptionForegroundSelectedColor; set => _quickTree_NodeSmall_DescriptionForegroundSelectedColor = value; }

    private Color? _quickTree_NodeSmall_ExchangeForegroundDefaultColor;
    public Color QuickTree_NodeSmall_ExchangeForegroundDefaultColor { get => _quickTree_NodeSmall_ExchangeForegroundDefaultColor ?? QuickTree_Node_ExchangeForegroundDefaultColor; set => _quickTree_NodeSmall_ExchangeForegroundDefaultColor = value; }

    private Color? _quickTree_NodeSmall_ExchangeForegroundSelectedColor;
    public Color QuickTree_NodeSmall_ExchangeForegroundSelectedColor { get => _quickTree_NodeSmall_ExchangeForegroundSelectedColor ?? QuickTree_Node_ExchangeForegroundSelectedColor; set => _quickTree_NodeSmall_ExchangeForegroundSelectedColor = value; }

    private Color? _quickTree_Node_DescriptionCollapseExpandDefaultForegroundColor;
    public Color QuickTree_Node_DescriptionCollapseExpandDefaultForegroundColor { get => _quickTree_Node_DescriptionCollapseExpandDefaultForegroundColor ?? QuickTree_Node_DescriptionForegroundDefaultColor; set => _quickTree_Node_DescriptionCollapseExpandDefaultForegroundColor = value; }

    private Color? _quickTree_Node_DescriptionCollapseExpandSelectedForegroundColor;
    public Color QuickTree_Node_DescriptionCollapseExpandSelectedForegroundColor { get => _quickTree_Node_DescriptionCollapseExpandSelectedForegroundColor ?? QuickTree_Node_DescriptionForegroundSelectedColor; set => _quickTree_Node_DescriptionCollapseExpandSelectedForegroundColor = value; }

    private Color? _quickTree_NodeSmall_DescriptionCollapseExpandDefaultForegroundColor;
    public Color QuickTree_NodeSmall_DescriptionCollapseExpandDefaultForegroundColor { get => _quickTree_NodeSmall_DescriptionCollapseExpandDefaultForegroundColor ?? QuickTree_Node_DescriptionCollapseExpandDefaultForegroundColor; set => _quickTree_NodeSmall_DescriptionCollapseExpandDefaultForegroundColor = value; }

    private Color? _quickTree_NodeSmall_DescriptionCollapseExpandSelectedForegroundColor;
    public Color QuickTree_NodeSmall_DescriptionCollapseExpandSelectedForegroundColor { get => _quickTree_NodeSmall_DescriptionCollapseExpandSelectedForegroundColor ?? QuickTree_Node_DescriptionCollapseExpandSelectedForegroundColor; set => _quickTree_NodeSmall_DescriptionCollapseExpandSelectedForegroundColor = value; }

    private Color? _quickTree_Node_BorderSelectedColor;
    public Color QuickTree_Node_BorderSelectedColor { get => _quickTree_Node_BorderSelectedColor ?? QuickTree_Node_BackgroundSelectedColor; set => _quickTree_Node_BorderSelectedColor = value; }
}
