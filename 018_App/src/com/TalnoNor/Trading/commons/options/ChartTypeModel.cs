/*
 * What an options chart plots: PL (0) or one of the Greeks, Delta to Rho (1 to 5).
 */
namespace com.TalnoNor.Trading.commons.options
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum ChartTypeModel
    {
        PL, Delta, Gamma, Vega, Theta, Rho
    }
}
