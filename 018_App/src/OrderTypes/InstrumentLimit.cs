/*
 * Pairs an instrument with a decimal maximum, both fixed at construction.
 */
namespace OrderTypes
{
	public class InstrumentLimit
	{
		public InstrumentLimit(IInstrument instrument, decimal maximal)
		{
			this.Instrument = instrument;
			this.Maximal = maximal;
		}

		public readonly IInstrument Instrument;

		public readonly decimal Maximal;
	}
}
