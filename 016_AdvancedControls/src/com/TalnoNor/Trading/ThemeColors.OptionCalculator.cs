using System.Drawing;

namespace com.TalnoNor.Trading;

/// <summary>
/// Slots of the option calculator screen that no theme sets. Until a theme sets one: the
/// calculation-type caption is drawn in the labels' custom fore colour (it is an AdvancedLabel with
/// CustomForeColor), and the pen between the result cells is the option master calculator's
/// separator colour.
/// </summary>
public partial class ThemeColors
{
    private Color? _optionCalculator_CalculationTypeForeColor;
    public Color OptionCalculator_CalculationTypeForeColor { get => _optionCalculator_CalculationTypeForeColor ?? LabelCustomForeColor; set => _optionCalculator_CalculationTypeForeColor = value; }

    private Color? _optionCalculator_TableBackColor;
    public Color OptionCalculator_TableBackColor { get => _optionCalculator_TableBackColor ?? OptionMasterCalculatorSeparatorColor; set => _optionCalculator_TableBackColor = value; }
}
