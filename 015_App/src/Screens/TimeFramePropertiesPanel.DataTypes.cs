namespace Screens
{
    partial class TimeFramePropertiesPanel
    {
        /// <summary>
        /// The Series code's names of the chart data types, each the data type of that kind: plain
        /// bars (time, ticks, range, volume, clusters and market profiles are all plain bars, told
        /// apart by the period and the mode), Heiken Ashi, renko, kagi, line break, point and figure,
        /// volume range.
        /// </summary>
        private static class ChartDataType
        {
            public const com.TalnoNor.Trading.cash.ChartDataType TICK_CHART = com.TalnoNor.Trading.cash.ChartDataType.Default;
            public const com.TalnoNor.Trading.cash.ChartDataType HEKIN_ASHI = com.TalnoNor.Trading.cash.ChartDataType.HeikinAshi;
            public const com.TalnoNor.Trading.cash.ChartDataType RENKO_CHART = com.TalnoNor.Trading.cash.ChartDataType.Renco;
            public const com.TalnoNor.Trading.cash.ChartDataType KAGI_CHART = com.TalnoNor.Trading.cash.ChartDataType.Kagi;
            public const com.TalnoNor.Trading.cash.ChartDataType LINE_BREAK = com.TalnoNor.Trading.cash.ChartDataType.ThreeLinesBreak;
            public const com.TalnoNor.Trading.cash.ChartDataType PNF = com.TalnoNor.Trading.cash.ChartDataType.TicTac;
            public const com.TalnoNor.Trading.cash.ChartDataType VOLUME_RANGE = com.TalnoNor.Trading.cash.ChartDataType.VolumeRange;
        }
    }
}
