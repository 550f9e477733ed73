/*
 * Turns each incoming base bar into a Heikin-Ashi bar, keeping the source bar's time borders. The
 * four overrides send completed history, the last uncompleted history bar, new bars and quote
 * updates into one builder, each with its own stage and bar state. The builder reads its
 * predecessor from the already built Bars, computes the smoothed prices and passes the result to
 * ApplyBuiltBar.
 */
namespace Charting3
{
    using System;
    using LorbeVik.Cache.Instruments;

    // A-H-Candles
    public class HeikinAshiChartSource : ForwardingChart
    {
        public HeikinAshiChartSource(InstrumentDescription instrDescr, TradeHistory.QuoteCache parent, TimeFrameInfo timeFrameInfo, bool allowRefreshMultiCashItemHimself) : base(instrDescr, parent, timeFrameInfo, allowRefreshMultiCashItemHimself)
        {
        }

        protected override void OnBaseHistoryBar(BaseInterval bi)
        {
            BuildHeikinAshiBar(bi, BuildStage.History, BarState.Completed);
        }

        protected override void OnBaseLastUncompletedHistoryBar(BaseInterval bi)
        {
            BuildHeikinAshiBar(bi, BuildStage.History, BarState.Uncompleted);
        }

        protected override void OnNextBaseBar(BaseInterval bi, DateTime quoteTime)
        {
            BuildHeikinAshiBar(bi, BuildStage.NewBar, BarState.Completed);
        }

        protected override void ModifyBaseBarOnQuote(BaseInterval bi, DateTime quoteTime)
        {
            BuildHeikinAshiBar(bi, BuildStage.Update, BarState.Uncompleted);
        }

        private void BuildHeikinAshiBar(BaseInterval bi, BuildStage buildBarsFrom, BarState barstate)
        {
            // No bar is built until PreviousBar is set.
            if (PreviousBar == null)
            {
                return;
            }

            // With nothing built yet there is no predecessor to average, so the first bar copies
            // the source prices as they are.
            if (BarCount == 0)
            {
                var firstBi = bi;
                BaseInterval firstNewBi = new BaseInterval(firstBi); // update values
                firstNewBi.SetOhlc(firstBi.Prices[0], firstBi.Prices[2], firstBi.Prices[3], firstBi.Prices[1], firstBi.Volume);
                ApplyBuiltBar(firstNewBi, buildBarsFrom, barstate, null, false);
                return;
            }

            RenkoBar ha = Bars[BarCount - 1] as RenkoBar;

            // The same LeftTicks means the incoming bar updates the last built bar, so that bar
            // cannot be its own predecessor.
            if ((ha.LeftTicks != bi.LeftTicks))
            {
                ha.IsClosed = true;
            }
            else
            {
                ha.IsClosed = false;
            }

            if (!ha.IsClosed)
            {
                // A lone bar being updated has no predecessor, so the list is cleared and the
                // recursive call rebuilds it through the first-bar branch.
                if (Bars.Count == 1)
                {
                    Bars.Clear();
                    BarCount = 0;
                    BuildHeikinAshiBar(bi, buildBarsFrom, barstate);
                    return;
                }
                else
                {
                    ha = Bars[BarCount - 2] as RenkoBar;
                }
            }

            BaseInterval sourceBi = bi;
            long barDatetimeBinary = bi.LeftTicks;

            decimal haOpen = (decimal)ha.Prices[0], haClose = (decimal)ha.Prices[1], haHigh = (decimal)ha.Prices[2];

            decimal open = (decimal)bi.Prices[0], close = (decimal)bi.Prices[1], high = (decimal)bi.Prices[2], low = (decimal)bi.Prices[3];

            double vol = bi.Volume;
            // Negative volume becomes zero here, while vol keeps the raw value.
            double volReal = bi.Volume > 0 ? bi.Volume : 0;

            // For example, a previous bar with open 10 and close 12 gives open 11. A source bar
            // with O10 H14 L9 C13 gives close 11.5, high 14 and low 9.
            decimal newOpen = (haOpen + haClose) / 2;
            decimal newClose = (open + low + high + close) / 4;
            decimal newHigh = Math.Max(Math.Max(high, newOpen), newClose);
            decimal newLow = Math.Min(Math.Min(low, newOpen), newClose);

            // The array holds time, open, close, high, low, volume and non-negative volume, the
            // same price order read on the line with open, close, high and low above.
            var newBi = new BaseInterval(new double[] { barDatetimeBinary, (double)newOpen, (double)newClose, (double)newHigh, (double)newLow, vol, volReal }, HistoryType, 0);

            // Copying borders and counts keeps the built bar on exactly the source bar's interval.
            newBi.SetBorders(sourceBi.LeftTicks, sourceBi.RightTicks);
            newBi.TickCount = sourceBi.TickCount;
            newBi.QuoteCount = sourceBi.QuoteCount;
            ApplyBuiltBar(newBi, buildBarsFrom, barstate, null, false);
        }
    }
}
