using System.ComponentModel;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.Trading.Protective
{
    public partial class ProtectiveSlTpControl
    {
        private IContainer components = null;

        private AdvancedLabel calculationModeLabel;

        private AdvancedComboBox calculationModeComboBox;

        private AdvancedLabel quantityLabel;

        private NumericInput quantityInput;

        private AdvancedLabel maxRiskLabel;

        private NumericInput maxRiskInput;

        private readonly ProtectiveOrdersMode panelMode;

        private CalculationMode calculationMode;

        // The max risk entered by the user and the limits the calculator gives for it.
        private decimal maxRiskByUser;

        private decimal maxRiskMin;

        private decimal maxRiskMax;
    }
}
