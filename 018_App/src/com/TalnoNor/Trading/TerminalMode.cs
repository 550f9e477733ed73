/*
 * Mode the terminal runs in: Trade (0, the default), Dealer or PortfolioManagement.
 */
namespace com.TalnoNor.Trading
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum TerminalMode
    {
        Trade,
        Dealer,
        PortfolioManagement
    }
}
