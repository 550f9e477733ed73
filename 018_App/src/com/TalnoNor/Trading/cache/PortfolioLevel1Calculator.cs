using com.TalnoNor.Trading.util;

namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// The level-1 texts of a portfolio (synthetic) instrument, which has no lot size or volume format
    /// of its own: the depth tables hand its sizes over unconverted.
    /// </summary>
    public static class PortfolioLevel1Calculator
    {
        /// <summary>
        /// A portfolio row's size as text: the number as it is, abbreviated when the user abbreviates
        /// volumes (as Level1Calculator.getFormatVolume gives it without an instrument format).
        /// </summary>
        public static string getFormatVolumePortfolio(double size)
        {
            return Utils.FormatVolume(size, null);
        }
    }
}
