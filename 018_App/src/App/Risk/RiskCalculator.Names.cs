namespace App.Risk
{
    /// <summary>
    /// The names the protective SL/TP box calls the calculator by: its account's risk table, the
    /// limits of the max-risk input (the first and the last band's risk), the stop-loss price the
    /// user's max risk gives, and the amounts the stop loss or the max risk allow.
    /// </summary>
    public partial class RiskCalculator
    {
        public void SetAccount(IOrderFormatter info) => Load(info);

        public double GetMinRisk() => GetFirstRowRisk();

        public double GetMaxRisk() => GetLastRowRisk();

        public double CalculateStopLossPrice() => GetRiskTargetPrice();

        public double CalculateAmountByStopLoss() => GetStopLossRisk();

        public double CalculateAmountByMaxRisk() => GetMaxUserRisk();
    }
}
