using com.TalnoNor.Trading.cache;

namespace Charting3
{
    public partial class TimeFrameInfo
    {
        /// <summary>A copy of this time frame priced with another spread plan.</summary>
        public TimeFrameInfo With(SpreadPlan plan)
        {
            return new TimeFrameInfo(Period, HistoryType, ChartDataType, AdditionalKey, plan, OnlyMainSession);
        }

        /// <summary>A copy of this time frame with another period.</summary>
        public TimeFrameInfo With(int period)
        {
            return With(period, HistoryType);
        }

        /// <summary>A copy of this time frame with another period and history type.</summary>
        public TimeFrameInfo With(int period, int historyType)
        {
            return new TimeFrameInfo(period, historyType, ChartDataType, AdditionalKey, Plan, OnlyMainSession);
        }
    }
}
