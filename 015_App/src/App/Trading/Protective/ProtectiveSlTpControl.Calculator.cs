using RiskCalculation;
using RiskCalculator = App.Risk.RiskCalculator;

namespace App.Trading.Protective
{
    public partial class ProtectiveSlTpControl
    {
        // The risk calculator the control and the common parameters control share (made in the constructor).
        private readonly RiskCalculator calculator;
    }
}
