/*
 * Collects one bar per component chart for a single synthetic time step, grouped by instrument and
 * then by HistoryType. It answers what the merged-bar calculation asks: the instrument count, a
 * first bar, the summed tick volume and each instrument's weight from the basket given to the
 * constructor. SetBar is called once per component before any reader runs. A later SetBar for the
 * same instrument and HistoryType replaces the earlier bar.
 */
using System.Collections.Generic;
using System.Linq;
using OrderTypes;
using LorbeVik.Cache.Instruments;

namespace Charting3
{
    internal class MultiBarContainer
    {
        private Trading.Orders.SyntheticBasket multiPrice;
        private Dictionary<InstrumentDescription, Dictionary<int, BaseInterval>> cashItemContainer = new Dictionary<InstrumentDescription, Dictionary<int, BaseInterval>>();

        public MultiBarContainer(Trading.Orders.SyntheticBasket group)
        {
            this.multiPrice = group;
        }

        public void SetBar(ChartHost ci, BaseInterval bi)
        {
            if (ci == null || ci.InstrumentDescription == null) return;

            Dictionary<int, BaseInterval> keyValuePairs = cashItemContainer.ContainsKey(ci.InstrumentDescription) ? cashItemContainer[ci.InstrumentDescription] : null;
            if (keyValuePairs == null)
                keyValuePairs = cashItemContainer[ci.InstrumentDescription] = new Dictionary<int, BaseInterval>();

            keyValuePairs[ci.HistoryType] = bi;
        }

        public int InstrumentCount
        {
            get { return cashItemContainer.Count; }
        }

        public BaseInterval GetFirstBar()
        {
            // First on an empty dictionary throws InvalidOperationException, so this needs at
            // least one SetBar; CalcBar checks InstrumentCount first.
            return cashItemContainer.First().Value.First().Value;
        }

        public int SumBarValues()
        {
            int result = 0;
            foreach (var keyValuePair1 in cashItemContainer.Values)
            {
                foreach (var keyValuePair2 in keyValuePair1.Values)
                {
                    // Each tick volume is cast to int before adding, so fractions are dropped per
                    // bar.
                    result += (int)keyValuePair2.TickVol;
                }
            }

            return result;
        }

        public Dictionary<InstrumentDescription, Dictionary<int, BaseInterval>> BarsByInstrument
        {
            get { return this.cashItemContainer; }
        }

        public double GetMultiplier(InstrumentDescription symbol)
        {
            return multiPrice.GetWeight(symbol);
        }
    }
}
