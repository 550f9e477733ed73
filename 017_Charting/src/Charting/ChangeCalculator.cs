namespace Charting
{
    /// <summary>
    /// The change from one price to another in percent of the first (0 when the first is 0).
    /// </summary>
    public static class ChangeCalculator
    {
        public static double neededPercentForPriceDiffCash(double startPrice, double endPrice)
        {
            return startPrice == 0 ? 0 : (endPrice - startPrice) / startPrice * 100.0;
        }
    }
}
