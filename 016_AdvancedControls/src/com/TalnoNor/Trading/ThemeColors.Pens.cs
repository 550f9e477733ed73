using System.Drawing;

namespace com.TalnoNor.Trading;

/// <summary>
/// Pens of the input border colours as the order entry's boxes take them (a new pen each time: the
/// callers keep it).
/// </summary>
public partial class ThemeColors
{
    public Pen Input_Border_Active_ColorPen => new Pen(Input_Border_Active_Color);

    public Pen Input_Border_Error_ColorPen => new Pen(Input_Border_Error_Color);

    public Pen Input_Border_ColorPen => new Pen(Input_Border_Color);

    public Pen Input_Border_Hover_ColorPen => new Pen(Input_Border_Hover_Color);

    public Pen Input_Border_Disabled_ColorPen => new Pen(Input_Border_Disabled_Color);

    /// <summary>Brushes and pens of single palette colours as the status bar, the add cell, the captioned
    /// label, the hot-key diagram and the Bovespa table draw with them (a new one each time, as above).</summary>
    public SolidBrush TextBox_BackGround_Active_ColorBrush => new SolidBrush(TextBox_BackGround_Active_Color);

    public SolidBrush AppWindow_BackgroundColorBrush => new SolidBrush(AppWindow_BackgroundColor);

    public Pen AppWindow_DarkBorderColorPen => new Pen(AppWindow_DarkBorderColor);

    public SolidBrush LabelForeColorBrush => new SolidBrush(LabelForeColor);

    public SolidBrush TableForeColorBrush => new SolidBrush(TableForeColor);

    public SolidBrush ContentColorBrush => new SolidBrush(ContentColor);

    public Pen ContentColorPen => new Pen(ContentColor);

    /// <summary>The order entry's refresh timer: background, border and the elapsed pie, plain and hovered.</summary>
    public SolidBrush TimerRefresh_BackgroundBrush_Default => new SolidBrush(TimerRefresh_BackgroundColor_Default);

    public SolidBrush TimerRefresh_BackgroundBrush_Hover => new SolidBrush(TimerRefresh_BackgroundColor_Hover);

    public Pen TimerRefresh_BorderPen => new Pen(TimerRefresh_BorderColor);

    public SolidBrush TimerRefresh_FillPieBrush_Default => new SolidBrush(TimerRefresh_FillPieColor_Default);

    public SolidBrush TimerRefresh_FillPieBrush_Hover => new SolidBrush(TimerRefresh_FillPieColor_Hover);

    public Pen RadioButton_HoverBorderPen => new Pen(RadioButton_HoverBorderColor);

    /// <summary>A standard button's background: default, hovered and pressed (clicked).</summary>
    public SolidBrush Button_BackgroundDefaultBrush => new SolidBrush(Button_Standard_BackgroundDefaultColor);

    public SolidBrush Button_BackgroundHoverBrush => new SolidBrush(Button_Standard_BackgroundHoverColor);

    public SolidBrush Button_BackgroundClickBrush => new SolidBrush(Button_Standard_BackgroundPressedColor);

    /// <summary>More single-colour brushes and pens the panels take from the palette (text boxes, tables,
    /// connection status, the info bar's account, symbol and clock items), a new one each time.</summary>
    public SolidBrush TextBox_BackGround_ColorBrush => new SolidBrush(TextBox_BackGround_Color);

    public SolidBrush TextBox_BackGround_Disabled_ColorBrush => new SolidBrush(TextBox_BackGround_Disabled_Color);

    public SolidBrush TextBox_BackGround_Hover_ColorBrush => new SolidBrush(TextBox_BackGround_Hover_Color);

    public SolidBrush TextBox_ForeGround_ColorBrush => new SolidBrush(TextBox_ForeGround_Color);

    public Pen Window_DarkBorderColorPen => new Pen(Window_DarkBorderColor);

    public SolidBrush LabelShadowColorBrush => new SolidBrush(LabelShadowColor);

    public SolidBrush TableValueRedBackColorBrush => new SolidBrush(TableValueRedBackColor);

    public Pen TableGridColorPen => new Pen(TableGridColor);

    public SolidBrush Button_NumericButton_BackgroundPressedBrush => new SolidBrush(Button_NumericButton_BackgroundPressedColor);

    public SolidBrush ConnectionStatus_ConnectedBrush => new SolidBrush(ConnectionStatus_ConnectedColor);

    public SolidBrush ConnectionStatus_DisconnectedBrush => new SolidBrush(ConnectionStatus_DisconnectedColor);

    public SolidBrush ConnectionStatus_ReconnectingBrush => new SolidBrush(ConnectionStatus_ReconnectingColor);

    public SolidBrush AccountItemLabelBrush => new SolidBrush(AccountItemLabelColor);

    public SolidBrush AccountItemValueBrush => new SolidBrush(AccountItemValueColor);

    public Pen AccountItemValuePen => new Pen(AccountItemValueColor);

    public SolidBrush AccountNameBrush => new SolidBrush(AccountNameColor);

    public SolidBrush SymbolNameBrush => new SolidBrush(SymbolNameColor);

    public SolidBrush SymbolLastPriceBrush => new SolidBrush(SymbolLastPriceColor);

    public SolidBrush SymbolNegativeChangeBrush => new SolidBrush(SymbolNegativeChangeColor);

    public SolidBrush ClockTownLabelBrush => new SolidBrush(ClockTownLabelColor);

    public SolidBrush ClockTimeLabelBrush => new SolidBrush(ClockTimeLabelColor);

    public SolidBrush ClockUTCLabelBrush => new SolidBrush(ClockUTCLabelColor);
}
