namespace HistoryData
{
    /// <summary>
    /// The period and history type (1 bid, 1000 ask ...) a history request is narrowed to.
    /// </summary>
    internal class HistoryRequestRange
    {
        public readonly int Period;

        public readonly int HistoryType;

        public HistoryRequestRange(int period, int historyType)
        {
            this.Period = period;
            this.HistoryType = historyType;
        }
    }
}
