using System;
using com.TalnoNor.Trading.util;
using ChartViews;

namespace AccountPerformanceUi
{
    partial class AccountPerformanceChartControl
    {
        /// <summary>The charts the control's selector switches between.</summary>
        public enum ChartKind
        {
            CumulativePnL,
            AggregatePnL,
            TradesPopulation,
            Drawdowns,
            Fee
        }

        /// <summary>Which closed trades the charts take: all of them, only the profitable or only the losing ones.</summary>
        public enum TradeFilterMode
        {
            All,
            Profitable,
            Losing
        }


        // The way the charts group the data (the provider they are filled from is in .Data.cs).
        private YAxeScaleType scaleType;

        private StatisticRowType rowType;

        private TradeFilterMode tradeFilterMode;

        // What the cumulative chart shows: 0 the running balance (P/L), otherwise the return on the starting
        // balance (shown as a percentage).
        private int valueMode;

        // The cumulative chart counts trade results only (deposits and withdrawals left out).
        private bool showTradesLabel;

        private bool allowExternalRisks;

        private string symbolFormat;

        // The drawdown values the drawdown chart marks (its UpdateDrawDownPoints).
        private double[] selectedInstrumentNames;

        private IDisposable disposables;
    }
}
