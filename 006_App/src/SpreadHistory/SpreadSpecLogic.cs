using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using HistoryData;
using Trading.Orders;

namespace SpreadHistory
{
    /// <summary>
    /// The history of an instrument under the account's spread plan.
    /// </summary>
    internal static class SpreadSpecLogic
    {
        /// <summary>
        /// Puts the plan's spread on the bars: each bid bar and the ask bar of the same time (the
        /// quote legs) get the bid and ask the plan's item calculates from the two.
        /// </summary>
        public static void FillInInterfaceArrayUsingQuotesLegs(HistoryParams historyParams, List<Charting3.BaseInterval> bidBars, List<Charting3.BaseInterval> askBars, IInstrument instrument)
        {
            SpreadItem item = historyParams.GetChart().SpreadPlan?.GetItem(instrument.InstrumentDescription);
            if (item == null || bidBars == null || askBars == null)
            {
                return;
            }
            Dictionary<long, Charting3.BaseInterval> asks = new Dictionary<long, Charting3.BaseInterval>();
            foreach (Charting3.BaseInterval askBar in askBars)
            {
                asks[askBar.LeftTicks] = askBar;
            }
            foreach (Charting3.BaseInterval bidBar in bidBars)
            {
                Charting3.BaseInterval askBar;
                if (!asks.TryGetValue(bidBar.LeftTicks, out askBar))
                {
                    continue;
                }
                int count = System.Math.Min(bidBar.Buffer.Length, askBar.Buffer.Length);
                for (int i = 0; i < count; i++)
                {
                    double bid = bidBar.Buffer[i];
                    double ask = askBar.Buffer[i];
                    bidBar.Buffer[i] = item.CalcBid(bid, ask, instrument);
                    askBar.Buffer[i] = item.CalcAsk(bid, ask, instrument);
                }
            }
        }
    }
}
