namespace Charting
{
    public partial class StatisticsRenderer
    {
        /// <summary>
        /// The rows of the strategy statistics table, in the order they are shown.
        /// </summary>
        private enum StatisticType
        {
            StartTime,
            WorkTime,
            Balance,
            allOrders,
            AcceptedOrders,
            RejectedOrders,
            trades,
            CanceledOrders,
            OpenLongPos,
            OpenShortPos,
            openPL,
            closedPL
        }
    }
}
