namespace App.Alerts
{
    public partial class PortfolioStatisticsItem
    {
        /// <summary>
        /// The allocation's share in percent (= Amount: the realtime portfolio statistics send an
        /// instrument's allocation as its percent of the account's portfolio).
        /// </summary>
        public double GetPercent()
        {
            return Amount;
        }
    }
}
