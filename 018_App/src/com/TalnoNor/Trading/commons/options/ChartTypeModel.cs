namespace com.TalnoNor.Trading.commons.options
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum ChartTypeModel
    {
        PL, Delta, Gamma, Vega, Theta, Rho,

        /// <summary>
        /// The volatility borders of the smile (VolatilitySmileCalculator).
        /// </summary>
        Borders,

        /// <summary>
        /// The profit and loss chart under its other name.
        /// </summary>
        ProfitLoss = PL
    }
}
