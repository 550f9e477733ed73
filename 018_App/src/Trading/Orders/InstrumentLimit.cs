/*
 * Pairs an instrument with a maximal amount; both are readonly and set only by the constructor.
 */
namespace Trading.Orders
{
	public class InstrumentLimit
    {
        public readonly Trading.Orders.IInstrument Instrument;
        public readonly decimal MaximalAmount;

		public InstrumentLimit(Trading.Orders.IInstrument instrument, decimal maximal)
        {
            Instrument = instrument;
            MaximalAmount = maximal;
        }
    }
}
