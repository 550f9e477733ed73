using System.Drawing;

namespace com.TalnoNor.Trading;

/// <summary>
/// Slots of the wizard steps (two-factor set-up, password recovery) that no theme sets: until a theme sets
/// one, the error label under the code box is the unlock screen's error label colour and the hint under the
/// verification-code box is the text boxes' watermark colour, and the box showing the authenticator's secret key has
/// the text boxes' background.
/// </summary>
public partial class ThemeColors
{
    private Color? _step_GoogleAuth_Enter_ErrorLabel_ForeColor;
    public Color Step_GoogleAuth_Enter_ErrorLabel_ForeColor { get => _step_GoogleAuth_Enter_ErrorLabel_ForeColor ?? UnlockTradingScreen_ErrorLabel_ForeColor; set => _step_GoogleAuth_Enter_ErrorLabel_ForeColor = value; }

    private Color? _step_RecoveryPass_EnterVerificationCode_Hint_ForeColor;
    public Color Step_RecoveryPass_EnterVerificationCode_Hint_ForeColor { get => _step_RecoveryPass_EnterVerificationCode_Hint_ForeColor ?? TextBox_Foreground_WaterMark_Color; set => _step_RecoveryPass_EnterVerificationCode_Hint_ForeColor = value; }

    private Color? _step_GoogleAuth_Copy_Key_BackColor;
    public Color Step_GoogleAuth_Copy_Key_BackColor { get => _step_GoogleAuth_Copy_Key_BackColor ?? TextBox_BackGround_Color; set => _step_GoogleAuth_Copy_Key_BackColor = value; }

    // The step row of the wizards: the steps done and the current one (marker, dashes, label) in the blue buttons'
    // colour, the steps still to come in the text boxes' watermark grey.
    private Color? _stepControl_PastStepColor;
    public Color StepControl_PastStepColor { get => _stepControl_PastStepColor ?? Button_Blue_BackgroundDefaultColor; set => _stepControl_PastStepColor = value; }

    private Color? _stepControl_FutureStepColor;
    public Color StepControl_FutureStepColor { get => _stepControl_FutureStepColor ?? TextBox_Foreground_WaterMark_Color; set => _stepControl_FutureStepColor = value; }
}
