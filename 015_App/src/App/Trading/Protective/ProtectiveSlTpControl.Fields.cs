using System.ComponentModel;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.Trading.Protective
{
    public partial class ProtectiveSlTpControl
    {
        private IContainer components = null;

        private AdvancedLabel calculationModeLabel;

        private AdvancedComboBox calculationModeComboBox;

        private AdvancedLabel quantityLabel;

        private AdvancedControls.NumericControl quantityInput;

        private AdvancedLabel maxRiskLabel;

        private AdvancedControls.NumericControl maxRiskInput;

        private readonly ProtectiveOrdersMode panelMode;

        private CalculationMode calculationMode;

        // The max risk entered by the user and the limits the calculator gives for it.
        private decimal maxRiskByUser;

        private decimal maxRiskMin;

        private decimal maxRiskMax;

        // The base SL/TP control of this build has no trailing-stop row, offset inputs or stop-limit
        // switch (the rendering this control was written for had them): UpdateControls only hides and
        // places them, so they stand here as controls of their own that are never added to the form.
        private readonly Panel trailingStopPanel = new Panel();
        private readonly AdvancedLabel trailingStopLabel = new AdvancedLabel();
        private readonly AdvancedButton trailingStopButton = new AdvancedButton();
        private readonly Control tpOffsetInput = new Control();
        private readonly AdvancedLabel tpOffsetLabel = new AdvancedLabel();
        private readonly Control slOffsetInput = new Control();
        private readonly AdvancedLabel slOffsetLabel = new AdvancedLabel();
        private readonly AdvancedButton slLimitButton = new AdvancedButton();
    }
}
