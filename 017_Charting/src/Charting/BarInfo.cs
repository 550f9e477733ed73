using System;
using System.Collections.Generic;

namespace Charting
{
    /// <summary>
    /// What the chart knows about one screen bar of a series (ChartSeries2.BuildBarInfos): its
    /// times, prices and volumes, the session and separator marks, and for cluster and profile
    /// charts the price clusters and the market profile of the bar.
    /// </summary>
    public class BarInfo
    {
        #region times

        public long Time { get; set; }
        public long OpenTime { get; set; }
        public long CloseTime { get; set; }
        public DateTime DisplayTime { get; set; }
        public DateTime TradingDay { get; set; }
        public int Minute { get; set; }
        public int Hour { get; set; }
        public int Day { get; set; }
        public int Month { get; set; }

        #endregion

        #region prices and volumes

        public int SourceIndex { get; set; }
        public double Open { get; set; }
        public double High { get; set; }
        public double Low { get; set; }
        public double Close { get; set; }
        public double Volume { get; set; }
        public double AskVolume { get; set; }
        public double BidVolume { get; set; }

        #endregion

        #region marks

        public bool IsEmpty { get; set; }
        public bool IsMainSession { get; set; }
        public bool IsSessionStart { get; set; }
        public bool IsDayHigh { get; set; }
        public bool IsDayLow { get; set; }
        public PeriodType Separator { get; set; }
#endregion
#region other names
        public DateTime eev => new DateTime(OpenTime);
        public DateTime eew => new DateTime(CloseTime);
        public bool AfterSession => !IsMainSession;

        #endregion

        #region clusters and profile

        public List<PriceCluster> Clusters { get; set; }
        public ProfileLevel Profile { get; set; }

        #endregion

        /// <summary>
        /// One study of a bar's volume at price: the value and its text at each price level, the
        /// smallest and largest value, the levels holding the largest value and, for the imbalance
        /// study, the levels marked on both sides, against or with the trend.
        /// </summary>
        public class PriceCluster
        {
            public PriceCluster(Dictionary<double, double> values, Dictionary<double, string> texts, HashSet<double> maxLevels, double min, double max, bool showCaption)
            {
                Values = values;
                Texts = texts;
                MaxLevels = maxLevels;
                Min = min;
                Max = max;
                ShowCaption = showCaption;
            }

            public PriceCluster(Dictionary<double, double> values, Dictionary<double, string> texts, HashSet<double> maxLevels, double min, double max, bool showCaption,
                HashSet<double> maxBothLevels, HashSet<double> redLevels, HashSet<double> greenLevels, HashSet<double> noneLevels)
                : this(values, texts, maxLevels, min, max, showCaption)
            {
                MaxBothLevels = maxBothLevels;
                RedLevels = redLevels;
                GreenLevels = greenLevels;
                NoneLevels = noneLevels;
            }

            public Dictionary<double, double> Values { get; }
            public Dictionary<double, string> Texts { get; }
            public HashSet<double> MaxLevels { get; }
            public double Min { get; }
            public double Max { get; }
            public bool ShowCaption { get; }
            public HashSet<double> MaxBothLevels { get; }
            public HashSet<double> RedLevels { get; }
            public HashSet<double> GreenLevels { get; }
            public HashSet<double> NoneLevels { get; }

            /// <summary>
            /// The cells are drawn as vertical bars rather than as text.
            /// </summary>
            public bool IsVerticalStyle { get; set; }

            /// <summary>
            /// The trades, volume and delta studies of the same bar, shown as its summaries.
            /// </summary>
            public PriceCluster SummaryVolumeByVerticalVolumeData { get; set; }
            public PriceCluster SummaryVolumeByHBidVolumeData { get; set; }
            public PriceCluster SummaryVolumeByVBidVolumeData { get; set; }
        }

        /// <summary>
        /// The market profile of a bar: the letters at each price, the point of control, the value
        /// area bounds, the single-print (reversal) levels and the colouring data of the chosen
        /// colouring (a sign, a value per level or a value per letter).
        /// </summary>
        public class ProfileLevel
        {
            public Dictionary<double, string> ProfilePriceLevels;
            public double middleLevelVolume;
            public double abovePriceLevel;
            public double belowPriceLevel;
            public List<double> levelsReversalIndices;
            public object CellDeltas;
        }
    }
}
