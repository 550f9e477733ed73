using Charting3;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Instruments;
using Trading.Orders;

namespace HistoryData
{
    /// <summary>
    /// The chart's history request as the history loader reads it: the bar count is the request's
    /// priority, the time range its FromTicks/ToTicks, the overnight (spread) mode its IsSpread,
    /// the chart its time frame (period, history type, spread plan); besides, the state the loader
    /// keeps while it loads (the last bar reached, the server's limit flags).
    /// </summary>
    internal class HistoryParams : HistoryRequest
    {
        private bool lastHistoryBarTime;

        private bool lastHistoryMessageTime;

        private bool historyBarsCountLimitExceeded;

        private bool loadHistoryLastBar;

        public HistoryParams(HistoryRequest historyRequest)
            : base(historyRequest)
        {
            HistoryParams other = historyRequest as HistoryParams;
            if (other != null)
            {
                this.lastHistoryBarTime = other.lastHistoryBarTime;
                this.lastHistoryMessageTime = other.lastHistoryMessageTime;
                this.historyBarsCountLimitExceeded = other.historyBarsCountLimitExceeded;
                this.loadHistoryLastBar = other.loadHistoryLastBar;
                this.DatelastQuote = other.DatelastQuote;
                this.LoadDataMessageUntilTime = other.LoadDataMessageUntilTime;
            }
        }

        /// <summary>
        /// Trade for an ordinary request (the newest bars); LoadHistoryForward when the history is
        /// loaded on from the first bar onwards.
        /// </summary>
        public enum TradeCategory
        {
            Trade,
            LoadHistoryForward
        }

        public int BarsCount
        {
            get { return this.Priority; }
            set { this.Priority = value; }
        }

        public long StartTimeStampBar
        {
            get { return this.StartTicks; }
            set { this.StartTicks = value; }
        }

        public long EndTimeStampBar
        {
            get { return this.EndTicks; }
            set { this.EndTicks = value; }
        }

        /// <summary>
        /// The time of the last quote the caller has, when it asks only what came after it.
        /// </summary>
        public string DatelastQuote { get; set; }

        /// <summary>
        /// The time until which the server is to send the data messages.
        /// </summary>
        public string LoadDataMessageUntilTime { get; set; }

        public Chart GetChart()
        {
            return new Chart(this.Options);
        }

        public IInstrument GetInstrument()
        {
            return this.Instrument;
        }

        public InstrumentDescription GetInstrumentDescription()
        {
            return this.Description;
        }

        public bool HasTimeRange()
        {
            return this.HasRange;
        }

        public bool IsToOvernightMode()
        {
            return this.IsSpread;
        }

        public TradeCategory GetDirectionHistory()
        {
            return this.Mode == RequestMode.Forward ? TradeCategory.LoadHistoryForward : TradeCategory.Trade;
        }

        /// <summary>
        /// Asks the same bars with another period and history type (the bid or the ask side).
        /// </summary>
        public void SetRequestRange(HistoryRequestRange range)
        {
            this.Options = this.Options.CopyWith(range.Period, range.HistoryType);
        }

        /// <summary>
        /// A request names the instrument whose history it asks.
        /// </summary>
        public bool CheckForValidHistoryRequest()
        {
            return this.Description != null;
        }

        public bool IsLoadHistoryLastBar()
        {
            return this.loadHistoryLastBar;
        }

        public bool GetCurrentLastHistoryBarTime()
        {
            return this.lastHistoryBarTime;
        }

        public void SetLastHistoryBarTime(bool value)
        {
            this.lastHistoryBarTime = value;
        }

        public void SetLastHistoryMessageTime(bool value)
        {
            this.lastHistoryMessageTime = value;
        }

        public void SetHistoryBarsCountLimitExceeded(bool value)
        {
            this.historyBarsCountLimitExceeded = value;
        }

        /// <summary>
        /// The chart's time frame as the loader reads it: period (aggregation), chart type, history
        /// type and spread plan.
        /// </summary>
        public class Chart
        {
            private readonly TimeFrameInfo timeFrame;

            public Chart(TimeFrameInfo timeFrame)
            {
                this.timeFrame = timeFrame;
            }

            public int HistoryType
            {
                get { return this.timeFrame.HistoryType; }
                set { this.timeFrame.HistoryType = value; }
            }

            public SpreadPlan SpreadPlan
            {
                get { return this.timeFrame.Plan; }
            }

            public int GetAggregationValue()
            {
                return this.timeFrame.Period;
            }

            public ChartDataType GetChartType()
            {
                return this.timeFrame.ChartDataType;
            }

            /// <summary>
            /// Takes the period the server's pushed bars have.
            /// </summary>
            public void ChangeChartPeriodType(int period)
            {
                this.timeFrame.Period = period;
            }
        }
    }
}
