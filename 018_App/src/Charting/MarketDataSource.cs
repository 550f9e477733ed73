/*
 * Pairs an instrument with the name of a market data exchange. Both default to null, and the
 * instrument cannot be replaced after construction.
 */
using OrderTypes;

namespace Charting
{
    public class MarketDataSource
    {
        private IInstrument instrument;
        public string MarketDataExchange;

        public MarketDataSource(IInstrument baseInstrument = null, string marketDataExchange = null)
        {
            this.instrument = baseInstrument;
            this.MarketDataExchange = marketDataExchange;
        }

        public IInstrument Instrument => this.instrument;
    }
}
