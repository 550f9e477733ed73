using System.Drawing;

namespace com.TalnoNor.Trading;

/// <summary>
/// Slots of the model cards that no theme sets: until a theme sets them, the card's toolbar buttons (open, remove)
/// take the toolbar buttons' default and disabled backgrounds.
/// </summary>
public partial class ThemeColors
{
    private Color? _modelCard_Button_Toolbar_BackgroundDefaultColor;
    public Color ModelCard_Button_Toolbar_BackgroundDefaultColor { get => _modelCard_Button_Toolbar_BackgroundDefaultColor ?? Button_Toolbar_BackgroundDefaultColor; set => _modelCard_Button_Toolbar_BackgroundDefaultColor = value; }

    private Color? _modelCard_Button_Toolbar_BackgroundDisabledColor;
    public Color ModelCard_Button_Toolbar_BackgroundDisabledColor { get => _modelCard_Button_Toolbar_BackgroundDisabledColor ?? Button_Toolbar_BackgroundDisabledColor; set => _modelCard_Button_Toolbar_BackgroundDisabledColor = value; }

    // The option trader's strike column separator, which no theme sets: the table grid colour until one does.
    private Color? _optionTraderClassicControl_TableStrikes_TableBorderColor;
    public Color OptionTraderClassicControl_TableStrikes_TableBorderColor { get => _optionTraderClassicControl_TableStrikes_TableBorderColor ?? TableGridColor; set => _optionTraderClassicControl_TableStrikes_TableBorderColor = value; }
}
