namespace Trading.Orders
{
	/// <summary>
	/// Pairs an instrument with a maximal amount. Both values are fixed at construction.
	/// </summary>
	public class InstrumentLimit
    {
        public readonly TradingInstrument Instrument;
        public readonly decimal MaximalAmount;

		public InstrumentLimit(TradingInstrument instrument, decimal maximal)
        {
            Instrument = instrument;
            MaximalAmount = maximal;
        }
    }
}
